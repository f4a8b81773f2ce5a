/*
 * Scene singleton that hands settings assets to the listed figures. Awake publishes Instance,
 * which GirlModel and the hair pickers read during setup. Start, which Unity runs after the
 * scene's Awake calls, then runs SetUpAllGirls unless that is turned off. The manager also holds
 * the six body and six hair controllers, indexed by height and pose.
 */
using System.Collections.Generic;
using UnityEngine;

public class GirlModelsManager : MonoBehaviour
{
	public static GirlModelsManager Instance;

	[Tooltip("Reference to a settings asset that's considered \"Default\"")]
	public GirlModelSettings DefaultGirlSettings;
	[Tooltip("List all settings assets that should be applied to girl models in scene.")]
	public List<GirlModelSettings> GirlModelSettings;
	[Tooltip("List of references to all Girl Models in Game scene.")]
	public List<GirlModel> GirlModels;

	[Tooltip("If true, order of settings applied will be randomized, otherwise settings will be applied in the order they appear in list above.")]
	public bool RandomizeGirlsOrder;

	[Tooltip("Elements 0, 1, 2 must be controllers for 160 cm girl poses 01, 02, 03 and Elements 3, 4, 5 controllers 01, 02, 03 for 172 cm girl")]
	public RuntimeAnimatorController[] GirlControllers = new RuntimeAnimatorController[6];
	[Tooltip("Elements 0, 1, 2 must be hair controllers for 160 cm girl poses 01, 02, 03 and Elements 3, 4, 5 controllers 01, 02, 03 for 172 cm girl")]
	public RuntimeAnimatorController[] GirlHairControllers = new RuntimeAnimatorController[6];
	[Tooltip("If true, girl models will automatically apply settings on application Start. Otherwise it has to be called manually.")]
	public bool SetupGirlsOnStart = true;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (SetupGirlsOnStart)
		{
			SetUpAllGirls();
		}
	}

	/// <summary>
	/// Settings are dealt in turn and wrap around, so five models and two assets get assets 0, 1,
	/// 0, 1, 0. Models share the asset instances rather than copies. The settings list must hold at
	/// least one asset when there are models.
	/// </summary>
	public void SetUpAllGirls()
	{
		if (RandomizeGirlsOrder)
		{
			GirlModelSettings.Shuffle();
		}
		int i = 0;
		int idx = 0;
		while (i < GirlModels.Count)
		{
			if (idx >= GirlModelSettings.Count)
			{
				idx = 0;
			}
			GirlModels[i].SetModelVisuals(GirlModelSettings[idx]);
			i += 1;
			idx += 1;
		}
	}
}
