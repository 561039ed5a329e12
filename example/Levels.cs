using UnityEngine;

/// <summary>Registers the builders of the game's levels with the engine stand-in: 1 the factory, 2-4 the stages.</summary>
public static class Levels
{
	public static void Register()
	{
		Engine.RegisterLevel(1, FactoryLevel.Build);
		for (int level = 2; level <= 4; level++)
		{
			int stageLevel = level;
			Engine.RegisterLevel(level, () => StageLevel.Build(stageLevel));
		}
	}
}
