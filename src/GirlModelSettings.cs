/*
 * Settings asset describing one figure's look, pose and emotion, read by GirlModel during setup.
 * Its HairSettings part carries the hair meshes, materials and colours. Its static methods draw
 * random hair from the assets listed in GirlModelsManager.Instance, keeping a retry counter and a
 * per-race pool cache that outlive single calls. GetHairType names the hair style from the LOD0
 * mesh name, which GirlModel uses to choose which renderers to show.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class GirlModelSettings: ScriptableObject
{
	/// <summary>
	/// Unassigned means no race pool, so GirlModel draws random hair from every asset. Indifferent
	/// asks for all valid hair, and hair tagged Indifferent joins every race pool.
	/// </summary>
	public enum Race
	{
		Unassigned,
		African,
		Asian,
		Caucasian,
		Indifferent
	}

	/// <summary>
	/// GirlModel subtracts 1 from these values for the controller offset, so First to Third give 0
	/// to 2; Random is drawn there instead.
	/// </summary>
	[System.Serializable]
	public enum Pose
	{
		Random,
		First,
		Second,
		Third
	}

	[System.Serializable]
	public enum Height
	{
		Normal,
		Tall,
		Random
	}

	[System.Serializable]
	public enum FaceEmotion
	{
		None,
		Disappointed,
		Happy,
		VeryHappy
	}

	[System.Serializable]
	public enum EyesShape
	{
		Default,
		Asian,
		LargeRound,
		Almond
	}

	[System.Serializable]
	public class HairSettings
	{
		public enum HairType : int
		{
			Undefined,
			Afro,
			Braided,
			Curly,
			Natural,
			Straight,
			Wavy,
			Pixie,
			Bob,
			Tight
		}

		[Tooltip("[Optional] Define with which type of race this hair setting can be used with. Only affects which hair is chosen randomly")]
		public Race hairType;
		/// <summary>
		/// Enum names, filled on first use by GetHairType.
		/// </summary>
		private static string[] hairTypeNames;

		[Tooltip("Hair mesh: Element 0 for LOD0, Element 1 for LOD1 (Optional)")]
		public Mesh[] mesh = new Mesh[2];
		[Tooltip("Hair materials with correct mask set. Element 0 for LOD0, Element 1 for LOD1 (optional)")]
		public Material[] material = new Material[2];
		[Tooltip("Hair color")]
		public Color diffuseTint = new Color(1f, 1f, 1f, 0.5f);
		[Tooltip("Hair specular color")]
		public Color specularColor = new Color(0.22f, 0.125f, 0.08f, 1f);

		[Tooltip("Eyebrows color. If it's not specified (set to full white), the color of hair (diffuse tint) will be used for eyebrows.")]
		public Color eyebrowsColor = Color.white;

		public bool isValid
		{
			get
			{
				if (mesh[0] != null && material[0] != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Shared by all calls: counts failed draws and resets on success or when GetRandomHair
		/// gives up.
		/// </summary>
		private static byte numRandomTries = 0;
		private static Dictionary<Race, List<HairSettings>> hairReferenceCache = new Dictionary<Race, List<HairSettings>>();

		/// <summary>
		/// Draws the hair of a random listed asset, and an invalid one triggers another draw by
		/// recursion. The counter reaches 21 after 21 failures, so the 22nd failed draw logs an
		/// error and falls back to the default hair if it is valid, else to null.
		/// </summary>
		public static HairSettings GetRandomHair()
		{
			if (GirlModelsManager.Instance != null)
			{
				HairSettings settings = GirlModelsManager.Instance.GirlModelSettings[Random.Range(0, GirlModelsManager.Instance.GirlModelSettings.Count)].hair;
				if (settings.isValid)
				{
					numRandomTries = 0;
					return settings;
				}
				else
				{
					if (numRandomTries > 20)
					{
						Debug.LogError("Looks like there are no valid hair models set up for random pool!");
						numRandomTries = 0;
						if (GirlModelsManager.Instance.DefaultGirlSettings != null && GirlModelsManager.Instance.DefaultGirlSettings.hair.isValid)
						{
							return GirlModelsManager.Instance.DefaultGirlSettings.hair;
						}
						else
						{
							return null;
						}
					}
					else
					{
						numRandomTries += 1;
						return GetRandomHair();
					}
				}
			}
			else
			{
				Debug.LogError("Couldn't find GirlModelsManager instance!");
				return null;
			}
		}

		/// <summary>
		/// Each race's pool is built on its first request and cached statically, so later edits to
		/// the manager's list are not seen for a race already cached.
		/// </summary>
		public static HairSettings GetRandomHairOfType(Race type)
		{
			if(type == Race.Unassigned) {
				return GirlModelsManager.Instance.DefaultGirlSettings.hair;
			}

			if (!hairReferenceCache.ContainsKey(type))
			{
				List<HairSettings> results = new List<HairSettings>();
				
				foreach (GirlModelSettings setting in GirlModelsManager.Instance.GirlModelSettings)
				{
					if (setting.hair.isValid)
					{
						if (type == Race.Indifferent)
						{
							results.Add(setting.hair);
						}
						else if (setting.hair.hairType == type || setting.hair.hairType == Race.Indifferent)
						{
							results.Add(setting.hair);
						}
					}
				}
				hairReferenceCache.Add(type, results);
			}

			// An empty pool gives the default hair, as an unassigned race does.
			if (hairReferenceCache[type].Count == 0)
			{
				return GirlModelsManager.Instance.DefaultGirlSettings.hair;
			}
			return hairReferenceCache[type][Random.Range(0, hairReferenceCache[type].Count)];
		}

		/// <summary>
		/// MemberwiseClone copies the fields, but the mesh and material arrays stay shared with the
		/// source.
		/// </summary>
		public HairSettings Clone()
		{
			return (HairSettings)MemberwiseClone();
		}

		/// <summary>
		/// Returns the first enum name found in the LOD0 mesh name, in declaration order; for
		/// example, a mesh named "Hair_Curly_LOD0" gives Curly. GetNames lists these names in value
		/// order, so index i is the value.
		/// </summary>
		public HairType GetHairType()
		{
			if (hairTypeNames == null)
			{
				hairTypeNames = System.Enum.GetNames(typeof(HairType));
			}
			//find which hair type is in mesh name
			for (int i = 0; i < hairTypeNames.Length; i++)
			{
				if (mesh[0].name.Contains(hairTypeNames[i]))
				{
					return (HairType)i;
				}
			}
			Debug.LogError("Couldn't define hair type for hair: " + mesh[0].name);
			return HairType.Undefined;
		}
	}


	[Tooltip("[Optional] Set this if you want to use random hairs pool so that it finds believable hair style.")]
	public Race race;
	[Tooltip("Defines eyes blend shape")]
	public EyesShape eyesShape;
	[Tooltip("Defines eye blend shape weight")]
	[Range(0, 100)]
	public int eyesWeight;
	[Tooltip("Chose between a 160 cm and 172 cm model, or let random choose it")]
	public Height height;
	[Tooltip("Pose in which the girl will stand")]
	public Pose pose;
	[Tooltip("Face emotion during idle animation")]
	public FaceEmotion faceEmotion;
	/// <summary>
	/// Also sets the weight of the happy eye shape and the upper bound of random face weights.
	/// </summary>
	[Tooltip("Face emotion blend shape weight")]
	[Range(0, 100)]
	public int emotionWeight;
	[Tooltip("If true, girl model with these settings will recieve one of valid hairs at random")]
	public bool randomHair;
	[Tooltip("Hair settings. If defined properly, and settings are referenced in the Manager script, this will be one of hairs that can be chosen at random.")]
	public HairSettings hair;
	[Tooltip("If Random Athletic is true, random value for blend shape will be chosen from 0 to \"Athletic\" value.")]
	public bool randomAthletic = true;
	[Tooltip("Defines the weight of \"Athletic\" blendshape, which makes girl body look different")]
	[Range(0, 100)]
	public int athletic = 50;

	[Tooltip("If Random Emotion Weight is true, random value for blend shape will be chosen from 0 to \"Emotion Weight\" value.")]
	public bool randomEmotionWeight = true;

	[Tooltip("Color passed to girls material as ambient light color.")]
	public Color32 ambientColor = new Color32(164, 164, 164, 107);
	[Tooltip("Skin tint of a girl model. ATTENTION: it's a tint and not the exact color!")]
	public Color skinColor = new Color(1, 1, 1, 0.84f);

	/// <summary>
	/// The hair block is cloned too, so its fields can change without touching this asset, though
	/// its arrays are still shared.
	/// </summary>
	public GirlModelSettings Clone()
	{
		GirlModelSettings newItem = (GirlModelSettings)MemberwiseClone();
		newItem.hair = hair.Clone();

		return newItem;
	}

	/// <summary>
	/// The +1 makes the random range inclusive: 0 to 70 for 70.
	/// </summary>
	public int GetEmotionWeight()
	{
		return randomEmotionWeight ? Random.Range(0, emotionWeight + 1) : emotionWeight;
	}
}
