/*
 * Dresses and animates one character figure from a GirlModelSettings asset. SetModelVisuals stores
 * the asset and runs Initialize, which sets up the body renderers (skin, athletic shape, height
 * and idle controller), then the face and eye blend shapes, then the hair meshes, materials and
 * colours. The body and hair animators share one random start offset and a controller index built
 * from height and pose, so hair setup has to follow body setup, where the height is resolved.
 * After setup, animation events call StartBlendshape to move face shapes and open the jaw, a
 * coroutine blinks the eyes, and the constant-emotion methods fade the set emotion out and back
 * in.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class GirlModel : MonoBehaviour
{
	private const int FACE_EMOTION_BLENDFRAMES = 8;

	/// <summary>
	/// Maps shape names to blend shape indices; Eyes_Blink has no entry.
	/// </summary>
	public static Dictionary<string, BlendShapeIndex> StringToShape = new Dictionary<string, BlendShapeIndex>
	{
		{ "Disappointed", 		BlendShapeIndex.Face_Disappointed	},
		{ "Happy", 		BlendShapeIndex.Face_Happy	},
		{ "VeryHappy", 		BlendShapeIndex.Face_VeryHappy	},
		{ "Asian", 		BlendShapeIndex.Eyes_Asian	},
		{ "LargeRound", 		BlendShapeIndex.Eyes_LargeRound	},
		{ "Almond", 		BlendShapeIndex.Eyes_Almond	},
		{ "Athletic", 		BlendShapeIndex.Body_Athletic	},
		{ "AsianHappy", 		BlendShapeIndex.Eyes_Asian_Happy	},
		{ "LargeRoundHappy", 		BlendShapeIndex.Eyes_LargeRound_Happy	},
		{ "AlmondHappy", 		BlendShapeIndex.Eyes_Almond_Happy	},
	};

	/// <summary>
	/// Upper weights used by StartBlendshape when an event gives no target: a shape whose weight is
	/// above half of its value here heads to its minimum, otherwise it heads to this value.
	/// </summary>
	public static Dictionary<BlendShapeIndex, int> DefaultBlendShapeValue_Max = new Dictionary<BlendShapeIndex, int>
	{
		{ BlendShapeIndex.Face_Disappointed, 		100	},
		{ BlendShapeIndex.Face_Happy, 		100	},
		{ BlendShapeIndex.Face_VeryHappy, 		80	},
		{ BlendShapeIndex.Eyes_Asian, 		100	},
		{ BlendShapeIndex.Eyes_LargeRound, 		100	},
		{ BlendShapeIndex.Eyes_Almond, 		100	},
		{ BlendShapeIndex.Body_Athletic, 		50	},
		{ BlendShapeIndex.Eyes_Asian_Happy, 		100	},
		{ BlendShapeIndex.Eyes_LargeRound_Happy, 		100	},
		{ BlendShapeIndex.Eyes_Almond_Happy, 		100	},
	};
	/// <summary>
	/// Lower weights for that toggle. Eyes_Blink is in neither table, so an event for it must give
	/// its own target.
	/// </summary>
	public static Dictionary<BlendShapeIndex, int> DefaultBlendShapeValue_Min = new Dictionary<BlendShapeIndex, int>
	{
		{ BlendShapeIndex.Face_Disappointed,0	},
		{ BlendShapeIndex.Face_Happy,		40	},
		{ BlendShapeIndex.Face_VeryHappy,	30	},
		{ BlendShapeIndex.Eyes_Asian, 		0	},
		{ BlendShapeIndex.Eyes_LargeRound,	0	},
		{ BlendShapeIndex.Eyes_Almond, 0	},
		{ BlendShapeIndex.Body_Athletic,  		0	},
		{ BlendShapeIndex.Eyes_Asian_Happy, 		20	},
		{ BlendShapeIndex.Eyes_LargeRound_Happy, 		20	},
		{ BlendShapeIndex.Eyes_Almond_Happy, 		20	},
	};

	/// <summary>
	/// Values are passed straight to SetBlendShapeWeight as indices, so their order has to match
	/// the blend shape order on the body mesh.
	/// </summary>
	public enum BlendShapeIndex : int
	{
		Face_Disappointed = 0,
		Face_Happy,
		Face_VeryHappy,
		Eyes_Asian,
		Eyes_LargeRound,
		Eyes_Almond,
		Body_Athletic,
		Eyes_Asian_Happy,
		Eyes_LargeRound_Happy,
		Eyes_Almond_Happy,
		Eyes_Blink
	};

	/// <summary>
	/// Holds the renderers of every hair style, two per style, so SetUpHair can switch on the set
	/// for the chosen hair type.
	/// </summary>
	[System.Serializable]
	public class HairRenderers
	{
		public SkinnedMeshRenderer[] afro = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] braided = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] curly = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] natural = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] straight = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] wavy = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] pixie = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] bob = new SkinnedMeshRenderer[2];
		public SkinnedMeshRenderer[] tight = new SkinnedMeshRenderer[2];

		/// <summary>
		/// Filled by Initialize and keyed by the type that GetHairType reads from the hair mesh
		/// name.
		/// </summary>
		public Dictionary<GirlModelSettings.HairSettings.HairType, SkinnedMeshRenderer[]> renderers = new Dictionary<GirlModelSettings.HairSettings.HairType, SkinnedMeshRenderer[]>();

		/// <summary>
		/// Dictionary.Add throws on a key already present, so this map can be filled only once per
		/// instance.
		/// </summary>
		public void Initialize()
		{
			renderers.Add(GirlModelSettings.HairSettings.HairType.Afro, afro);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Braided, braided);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Curly, curly);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Natural, natural);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Straight, straight);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Wavy, wavy);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Pixie, pixie);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Bob, bob);
			renderers.Add(GirlModelSettings.HairSettings.HairType.Tight, tight);
		}
	}

	public Animator animator;
	public Animator hairAnimator;
	/// <summary>
	/// Rotated by JawBoneAnimation. SetUpFace reads its rest rotation, so it must be assigned
	/// before setup.
	/// </summary>
	[SerializeField]
	private Transform jawBone;
	[SerializeField]
	private HairRenderers hairRenderers;
	private MeshFilter hairMesh;

	[Tooltip("Element 0 - for LOD0 renderer, element 1 - for LOD1")]
	[SerializeField]
	private SkinnedMeshRenderer[] bodyRenderers = new SkinnedMeshRenderer[2];

	/// <summary>
	/// Rest pose of the jaw, captured in SetUpFace and restored when each jaw animation ends.
	/// </summary>
	private Vector3 originalJawRotation;
	/// <summary>
	/// Added to the rest rotation at full opening: 7 degrees around the local z axis.
	/// </summary>
	private Vector3 jawOpenAngle = new Vector3(0, 0, 7);

	/// <summary>
	/// Random start point passed to both the body and the hair Play calls, so both animators begin
	/// at the same place in Idle while separate figures get different points.
	/// </summary>
	private float animationsOffset;

	public GirlModelSettings ModelSettings { get; private set; }
	/// <summary>
	/// Height actually in use, with Random resolved to Normal or Tall by SetUpBody;
	/// GetCorrectControllerIdx reads it.
	/// </summary>
	public GirlModelSettings.Height height { get; private set; }

	/// <summary>
	/// Happy variant of the current eye shape, or -1 for the default eye shape. The happy variants
	/// are indices 7 to 9, so callers test for a value above 0.
	/// </summary>
	public int EyesEmotionBlendShapeIdx
	{
		get
		{
			switch (ModelSettings.eyesShape)
			{
				case GirlModelSettings.EyesShape.Asian:
					return (int)BlendShapeIndex.Eyes_Asian_Happy;
				case GirlModelSettings.EyesShape.LargeRound:
					return (int)BlendShapeIndex.Eyes_LargeRound_Happy;
				case GirlModelSettings.EyesShape.Almond:
					return (int)BlendShapeIndex.Eyes_Almond_Happy;
				default:
					return -1;
			}
		}
	}

	/// <summary>
	/// Blend shape index of the configured face emotion, or -1 for FaceEmotion.None.
	/// </summary>
	public int EmotionBlendShapeIdx
	{
		get
		{
			switch (ModelSettings.faceEmotion)
			{
				case GirlModelSettings.FaceEmotion.Disappointed:
					return (int)BlendShapeIndex.Face_Disappointed;
				case GirlModelSettings.FaceEmotion.Happy:
					return (int)BlendShapeIndex.Face_Happy;
				case GirlModelSettings.FaceEmotion.VeryHappy:
					return (int)BlendShapeIndex.Face_VeryHappy;
				default:
					return -1;
			}
		}
	}

	/// <summary>
	/// Entry point used by GirlModelsManager; the settings asset is kept by reference, not copied.
	/// </summary>
	public void SetModelVisuals(GirlModelSettings settings)
	{
		ModelSettings = settings;
		Initialize();
	}


	/// <summary>
	/// Order matters: SetUpBody resolves the height before SetUpHair reads it for the hair
	/// controller index, and the start offset is drawn before either animator plays.
	/// </summary>
	private void Initialize()
	{
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}

		// Read from the animator's current state before SetUpBody swaps in another controller.
		animationsOffset = Random.Range(0, animator.GetCurrentAnimatorStateInfo(0).length);

		// SetUpFace writes blend shapes to slot 0, so it runs only when at least one body renderer
		// is present.
		if (bodyRenderers.Length > 0)
		{
			foreach (SkinnedMeshRenderer renderer in bodyRenderers)
			{
				SetUpBody(renderer);
			}
			SetUpFace();
		}
		else
		{
			Debug.LogError("Model " + gameObject.name + " has no skinned mesh renderer reference.");
		}

		if (hairRenderers != null)
		{
			SetUpHair();
		}
		else
		{
			Debug.LogError("Couldn't setup hair for model " + gameObject.name);
		}
	}

	/// <summary>
	/// With FaceEmotion.None only the eye shape is applied. originalJawRotation is captured first,
	/// so JawBoneAnimation opens the jaw relative to its rest pose on every figure.
	/// </summary>
	private void SetUpFace()
	{
		int blendShapeIdx = -1;
		bool hasHappyEyes = false;
		originalJawRotation = jawBone.transform.localEulerAngles;

		//set up emotion
		switch (ModelSettings.faceEmotion)
		{
			case GirlModelSettings.FaceEmotion.Disappointed:
				hasHappyEyes = false;
				blendShapeIdx = (int)BlendShapeIndex.Face_Disappointed;
				break;
			case GirlModelSettings.FaceEmotion.Happy:
				hasHappyEyes = true;
				blendShapeIdx = (int)BlendShapeIndex.Face_Happy;
				break;
			case GirlModelSettings.FaceEmotion.VeryHappy:
				hasHappyEyes = true;
				blendShapeIdx = (int)BlendShapeIndex.Face_VeryHappy;
				break;
			default:
				SetUpEyes(hasHappyEyes);
				return;
		}

		// Random.Range with ints excludes the upper bound, so emotionWeight + 1 lets the random
		// weight reach emotionWeight, e.g. 0..70 for 70.
		int weightToSet = ModelSettings.randomEmotionWeight ? Random.Range(0, ModelSettings.emotionWeight + 1) : ModelSettings.emotionWeight;
		//set up face emotion
		bodyRenderers[0].SetBlendShapeWeight(blendShapeIdx, weightToSet);
		//setup emotion in eyes
		SetUpEyes(hasHappyEyes);
	}

	/// <summary>
	/// Sets the base eye shape to eyesWeight. With Default eyes nothing is written, so there are no
	/// happy eyes either.
	/// </summary>
	private void SetUpEyes(bool isHappy)
	{
		int blendShapeIdx = -1;
		switch (ModelSettings.eyesShape)
		{
			case GirlModelSettings.EyesShape.Asian:
				blendShapeIdx = (int)BlendShapeIndex.Eyes_Asian;
				break;
			case GirlModelSettings.EyesShape.LargeRound:
				blendShapeIdx = (int)BlendShapeIndex.Eyes_LargeRound;
				break;
			case GirlModelSettings.EyesShape.Almond:
				blendShapeIdx = (int)BlendShapeIndex.Eyes_Almond;
				break;
			default:
				return;
		}

		bodyRenderers[0].SetBlendShapeWeight(blendShapeIdx, ModelSettings.eyesWeight);
		//set up happy eyes emotion
		if (isHappy)
		{
			// The happy eye shape takes emotionWeight itself, not the random weight SetUpFace may
			// have drawn for the face.
			bodyRenderers[0].SetBlendShapeWeight(EyesEmotionBlendShapeIdx, ModelSettings.emotionWeight);
		}
	}

	/// <summary>
	/// Each enable starts a blink loop; the loop checks enabled only between blinks.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine(Blinking());
	}

	/// <summary>
	/// With randomHair off, the asset's own hair is used. With it on, an Unassigned race draws from
	/// all settings assets and any other race draws from the pool for that race.
	/// </summary>
	private void SetUpHair()
	{
		GirlModelSettings.HairSettings hairSettings;
		if(ModelSettings.race == GirlModelSettings.Race.Unassigned)
			hairSettings = ModelSettings.randomHair ? GirlModelSettings.HairSettings.GetRandomHair() : ModelSettings.hair;
		else
			hairSettings = ModelSettings.randomHair ? GirlModelSettings.HairSettings.GetRandomHairOfType(ModelSettings.race) : ModelSettings.hair;

		// isValid requires an LOD0 mesh and material, so slot 0 never takes the slot i-1 fallback
		// below.
		if (hairSettings.isValid)
		{
			// Uses the same index scheme as the body controller, built from the height that
			// SetUpBody set.
			hairAnimator.runtimeAnimatorController = GirlModelsManager.Instance.GirlHairControllers[GetCorrectControllerIdx()];
			hairRenderers.Initialize();
			
			// Throws KeyNotFoundException when GetHairType returns Undefined, because the map has
			// no entry for it.
			SkinnedMeshRenderer[] hairRenderers_by_type = hairRenderers.renderers[hairSettings.GetHairType()];
			// For each LOD slot, a null mesh or material reuses the one set on the previous slot.
			// Slots beyond the end of the settings arrays keep what the renderer already has.
			for (int i = 0; i < hairRenderers_by_type.Length; i++)
			{
				hairRenderers_by_type[i].gameObject.SetActive(true);
				if(hairSettings.mesh.Length > i)
				{
					if (hairSettings.mesh[i] != null)
					{
						hairRenderers_by_type[i].sharedMesh = hairSettings.mesh[i];
					}
					else
					{
						hairRenderers_by_type[i].sharedMesh = hairRenderers_by_type[i-1].sharedMesh;
					}
				}
				if(hairSettings.material.Length > i)
				{
					if (hairSettings.material[i] != null)
					{
						// Copied so the colour changes below leave the material asset alone. A
						// null later slot shares this copy, so one SetColor reaches both LODs.
						hairRenderers_by_type[i].sharedMaterial = Instantiate(hairSettings.material[i]);
					}
					else
					{
						hairRenderers_by_type[i].sharedMaterial = hairRenderers_by_type[i - 1].sharedMaterial;
					}
				}

				hairRenderers_by_type[i].sharedMaterial.SetColor("_Color", hairSettings.diffuseTint);
				hairRenderers_by_type[i].sharedMaterial.SetColor("_SpecularColor", hairSettings.specularColor);
			}

			//set up eyebrows color
			foreach (SkinnedMeshRenderer renderer in bodyRenderers)
			{
				// Full white counts as unset, so the eyebrows take the hair tint;
				// renderer.material gives each body renderer its own material copy.
				renderer.material.SetColor("_EyebrowsColor", hairSettings.eyebrowsColor == Color.white ? hairSettings.diffuseTint : hairSettings.eyebrowsColor);
			}

			// Rebinds after the mesh and controller swap, then starts Idle at the body's offset so
			// the hair follows the body's motion.
			hairAnimator.Rebind();
			hairAnimator.Play("Idle", 0, animationsOffset);
		}
		else
		{
			Debug.LogError(this.gameObject.name + " has got invalid hair settings!");
		}
	}

	/// <summary>
	/// Called for each body renderer; the height, controller and Idle play are set on every call.
	/// </summary>
	private void SetUpBody(SkinnedMeshRenderer renderer)
	{
		// Random height is a 50/50 draw between Normal and Tall.
		height = ModelSettings.height == GirlModelSettings.Height.Random ? (UnityEngine.Random.value > 0.5f ? GirlModelSettings.Height.Normal : GirlModelSettings.Height.Tall) : ModelSettings.height;
		animator.runtimeAnimatorController = GirlModelsManager.Instance.GirlControllers[GetCorrectControllerIdx()];
		animator.Play("Idle", 0, animationsOffset);

		renderer.material.SetColor("_SkinColor", ModelSettings.skinColor);

		//Athletic
		if (renderer.sharedMesh.blendShapeCount > 0)
		{
			// Renderers without blend shapes are skipped above. The int Random.Range excludes its
			// upper bound, so athletic 50 gives 0 to 49, and athletic 0 gives 0.
			float randValue = ModelSettings.randomAthletic ? Random.Range(0, ModelSettings.athletic) : ModelSettings.athletic;
			renderer.SetBlendShapeWeight((int)BlendShapeIndex.Body_Athletic, randValue);
		}
	}

	/// <summary>
	/// Controllers are laid out as three poses for Normal height (0 to 2), then three for Tall (3
	/// to 5). Poses First to Third are enum values 1 to 3, so Tall with Second gives 3 + 2 - 1 = 4,
	/// and a Random pose adds 0, 1 or 2.
	/// </summary>
	private int GetCorrectControllerIdx()
	{
		int idx = height == GirlModelSettings.Height.Normal ? 0 : 3;
		if (ModelSettings.pose == GirlModelSettings.Pose.Random)
		{
			return idx + Random.Range(0, 3);
		}
		else
		{
			idx = idx + (int)ModelSettings.pose - 1;
		}
		return idx;
	}

	/// <summary>
	/// Handles animation event strings of the form "index.frames" or "index.frames.target". Without
	/// a target the shape toggles: for "2.10" (Face_VeryHappy, max 80, min 30), a current weight
	/// above 40 heads to 30, otherwise to 80. int.Parse throws on parts that are not numbers.
	/// </summary>
	public void StartBlendshape(string idxDotFramesDotTargetValue)
	{

		string[] eventString = idxDotFramesDotTargetValue.Split('.');
		if (eventString.Length > 1)
		{
			int idx = int.Parse(eventString[0]);
			int frames = int.Parse(eventString[1]);
			int targetValue = eventString.Length > 2 ? int.Parse(eventString[2]) : (GetBlendshapeValue(idx) > (DefaultBlendShapeValue_Max[(BlendShapeIndex)idx] / 2) ) ? DefaultBlendShapeValue_Min[(BlendShapeIndex)idx] : DefaultBlendShapeValue_Max[(BlendShapeIndex)idx];
			
			//if idx is very happy face, animate twice faster
			int jawBoneFrames;
			// An opening VeryHappy move runs the blend shape over half the frames (5 of 10 in that
			// example), while the jaw below uses the full count.
			if (idx == (int)BlendShapeIndex.Face_VeryHappy && targetValue > DefaultBlendShapeValue_Min[(BlendShapeIndex)idx])
			{
				jawBoneFrames = frames / 2;
			}
			else
			{
				jawBoneFrames = frames;
			}

			// Zero or negative frames set the weight at once.
			if (frames > 0)
			{
				StartCoroutine(AnimateBlendshape(idx, jawBoneFrames, targetValue));
			}
			else
			{
				bodyRenderers[0].SetBlendShapeWeight(idx, targetValue);
			}
			
			//if idx is very happy face, animate the jaw bone
			if (idx == (int)BlendShapeIndex.Face_VeryHappy && targetValue > DefaultBlendShapeValue_Min[(BlendShapeIndex)idx])
			{
				// The jaw opens over frames/30 seconds and holds for one second at its widest.
				StartCoroutine(JawBoneAnimation(frames, 1));
			}
		}
		else
		{
			Debug.LogError("Animation event parameters have incorrect format! Please provide at least two parameters (index and length) for animation " + animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		}
	}

	/// <summary>
	/// Lerps from the current weight toward the target over frames/animationFrameRate seconds (8
	/// frames at 30 is about 0.27 s), advancing by frame time. For Happy and VeryHappy, the happy
	/// eye shape moves to the same target from its own start weight.
	/// </summary>
	private IEnumerator AnimateBlendshape(int idx, int frames, float targetValue, int animationFrameRate = 30)
	{
		float time = 0f;
		float duration = (float)frames/animationFrameRate;
		float startValue = bodyRenderers[0].GetBlendShapeWeight(idx);

		// EyesEmotionBlendShapeIdx is -1 for default eyes and 7 or more otherwise.
		bool hasHappyEyes = (idx == (int)BlendShapeIndex.Face_Happy || idx == (int)BlendShapeIndex.Face_VeryHappy) && EyesEmotionBlendShapeIdx > 0;
		float eyesStartValue = hasHappyEyes ? bodyRenderers[0].GetBlendShapeWeight(EyesEmotionBlendShapeIdx) : 0;

		while (time < duration)
		{
			float weight = time / duration;
			bodyRenderers[0].SetBlendShapeWeight(idx, Mathf.Lerp(startValue, targetValue, weight));
			//set blendshape for happy eyes as well
			if (hasHappyEyes)
			{
				bodyRenderers[0].SetBlendShapeWeight(EyesEmotionBlendShapeIdx, Mathf.Lerp(eyesStartValue, targetValue, weight));
			}
			time += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Waits a random 3 to 8 seconds, then drives Eyes_Blink with sin(pi*t*6)*100 for about 0.166
	/// s. The weight peaks at 100 near t = 0.083 s and falls back near 0, after which it is forced
	/// to 0.
	/// </summary>
	private IEnumerator Blinking()
	{
		float time = 0f;
		float blinkValue = 0;
		while (this.enabled)
		{
			float wait = UnityEngine.Random.Range(3f, 8f);
			yield return new WaitForSeconds(wait);
			while (time < 0.166f)
			{
				blinkValue = Mathf.Sin(Mathf.PI * time * 6f) * 100f;
				bodyRenderers[0].SetBlendShapeWeight((int)BlendShapeIndex.Eyes_Blink, blinkValue);
				time += Time.deltaTime;
				yield return null;
			}
			bodyRenderers[0].SetBlendShapeWeight((int)BlendShapeIndex.Eyes_Blink, 0);
			// Restarts the curve at 0 for the next blink.
			time = 0;

		}
	}

	/// <summary>
	/// sin(pi*c) takes the jaw from rest to fully open at the halfway point and back, holding once
	/// at halfway for waitTime seconds. The final assignment returns it to rest, since the loop
	/// stops before c reaches 1.
	/// </summary>
	private IEnumerator JawBoneAnimation(int framesToAnimate, float waitTime = 0f, int animationFrameRate = 30)
	{
		float time = 0f;
		float duration = (float)framesToAnimate / animationFrameRate;

		Vector3 jawOpened = originalJawRotation + jawOpenAngle;
		bool waited = false;

		while (time < duration)
		{
			float coeficient = time / duration;
			float lerpValue = Mathf.Sin(Mathf.PI * coeficient);

			// The hold comes before this frame's pose is set, so the jaw keeps the previous
			// frame's pose during the wait.
			if (coeficient >= 0.5f && !waited)
			{
				waited = true;
				yield return new WaitForSeconds(waitTime);
			}

			jawBone.transform.localEulerAngles = Vector3.Lerp(originalJawRotation, jawOpened, lerpValue);
			time += Time.deltaTime;
			yield return null;
		}
		jawBone.transform.localEulerAngles = originalJawRotation;
	}

	/// <summary>
	/// Fades both the face emotion and the happy eye shape, where the eye shape has one, to 0 over
	/// FACE_EMOTION_BLENDFRAMES.
	/// </summary>
	public void ClearConstantEmotion()
	{
		//lerp back to 0 during 8 frames
		if (ModelSettings.faceEmotion != GirlModelSettings.FaceEmotion.None 
			&& GetBlendshapeValue(EmotionBlendShapeIdx) > 0f)
		{
			StartCoroutine(AnimateBlendshape(EmotionBlendShapeIdx, FACE_EMOTION_BLENDFRAMES, 0));
			if (EyesEmotionBlendShapeIdx > 0)
				StartCoroutine(AnimateBlendshape(EyesEmotionBlendShapeIdx, FACE_EMOTION_BLENDFRAMES, 0));
		}
	}

	public void StartConstantEmotion()
	{
		if(ModelSettings.faceEmotion != GirlModelSettings.FaceEmotion.None 
			&& ModelSettings.emotionWeight > 0)
		{
			// With randomEmotionWeight set, each call draws a new weight from 0 to emotionWeight,
			// so the face can settle at a different level than the one SetUpFace gave it.
			int targetValue = ModelSettings.GetEmotionWeight();
			StartCoroutine(AnimateBlendshape(EmotionBlendShapeIdx, FACE_EMOTION_BLENDFRAMES, targetValue));
			// Only happy faces have happy eyes, as in SetUpFace.
			if (EyesEmotionBlendShapeIdx > 0 && ModelSettings.faceEmotion != GirlModelSettings.FaceEmotion.Disappointed)
				StartCoroutine(AnimateBlendshape(EyesEmotionBlendShapeIdx, FACE_EMOTION_BLENDFRAMES, targetValue));
		}
	}

	/// <summary>
	/// Both overloads read body renderer 0, where every face shape is written.
	/// </summary>
	public float GetBlendshapeValue(BlendShapeIndex idx)
	{
		return bodyRenderers[0].GetBlendShapeWeight((int)idx);
	} 
	public float GetBlendshapeValue(int idx)
	{
		return bodyRenderers[0].GetBlendShapeWeight( idx);
	} 
}
