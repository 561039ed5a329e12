using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is one world in static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads a level afresh through the example's own builders and drives it with the host's commands.</summary>
static class World
{
	/// <summary>scene, where given, runs once the level is built, before its scripts wake.</summary>
	public static void Load(int level, ItemMallManager.AndroidPayMethod? pay = null, System.Action scene = null)
	{
		Engine.Reset();
		// The game's own statics outlive a reset of the engine's world.
		StartFactory._displayedStory = false;
		StartFactory._forceChooseRobotBody = false;
		StartFactory._newBuyItemSelectionId = -1;
		IronSlaysMain.isGameOvered = false;
		HitGround.curTerrain = HitGround.TerrainType.Undefined;
		FactoryLevel.payMethod = pay;
		Levels.Register();
		if (scene != null) {
			System.Action build = level == 1 ? FactoryLevel.Build : () => StageLevel.Build(level);
			Engine.RegisterLevel(level, () => { build(); scene(); });
		}
		Application.LoadLevel(level);
		Engine.Frame();
	}

	/// <summary>Runs host command lines, as typed at the start.</summary>
	public static void Do(params string[] lines)
	{
		foreach (string line in lines) Program.Run(line);
	}

	public static List<string> Screen() { return Engine.Show(); }

	public static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	public static StartFactory Factory { get { return Find<StartFactory>("StartFactory"); } }

	/// <summary>From the title to the garage, past the camera move.</summary>
	public static void ToGarage()
	{
		Do("key Escape", "send StartFactory SetFactoryState Start", "wait 6");
	}
}
