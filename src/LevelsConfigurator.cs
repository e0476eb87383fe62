using UnityEngine;

/// <summary>
/// The percentages the stage generator rolls against (1..100). StageHandler and PlatformHandler add
/// some of them into cumulative bands, so each band stays within 100: the four platform pieces,
/// the two heights, the three gaps, pumpkin plus zombie, the twelve zombie types and the six
/// special bonuses (these six add to exactly 100, so every question cube gives something).
/// Each new stage moves the graded values from the first stage toward their cap, reached at
/// stage MAX_STAGE.
/// </summary>
[System.Serializable]
public class LevelsConfigurator : MonoBehaviour
{
	// The stage where the graded values reach their cap.
	private static int MAX_STAGE = 9;

	// Platform pieces, cumulative in StageHandler.
	[System.NonSerialized] public static int BLOCK_30_PROB;
	[System.NonSerialized] public static int BLOCK_15_PROB;
	[System.NonSerialized] public static int PLAT_FULL_10_PROB;
	[System.NonSerialized] public static int PLAT_FULL_5_PROB;

	// Heights (a step up to 2.2 or back to 0) and gaps (5, 2.5 or none), cumulative too.
	[System.NonSerialized] public static int HIGH_HEIGHT_PLAT_PROB;
	[System.NonSerialized] public static int LOW_HEIGHT_PLAT_PROB;
	[System.NonSerialized] public static int HIGH_DIST_PLAT_PROB;
	[System.NonSerialized] public static int MID_DIST_PLAT_PROB;
	[System.NonSerialized] public static int LOW_DIST_PLAT_PROB;

	// Hazards and question cube, each its own roll.
	[System.NonSerialized] public static int ROCK_PROB;
	[System.NonSerialized] public static int FORK_PROB;
	[System.NonSerialized] public static int QCUBE_PROB;

	// Enemies in each free slot: pumpkin, else zombie, else a coin.
	[System.NonSerialized] public static int PUMPKIN_PROB;
	[System.NonSerialized] public static int ZOMBIE_PROB;
	[System.NonSerialized] public static int PUMPKIN_TYPE_01_PROB;
	[System.NonSerialized] public static int BIG_ZOMBIE_PROB;

	// Zombie types, cumulative in PlatformHandler.
	[System.NonSerialized] public static int ZOMBIE_TYPE_BIOHAZARD_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_DOCTOR_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_MAID_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_MUMMY_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_NURSE_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_PIRATE_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_QUEEN_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_REPAIRMAN_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_ROCKMAN_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_WHITECOLLAR_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_ZOMBIEBOY_PROB;
	[System.NonSerialized] public static int ZOMBIE_TYPE_ZOMBIEROBOT_PROB;

	// Special bonuses of a question cube, cumulative in LoopHandler.
	[System.NonSerialized] public static int STAR_PROB;
	[System.NonSerialized] public static int MAGNET_PROB;
	[System.NonSerialized] public static int CROW_PROB;
	[System.NonSerialized] public static int SCYTHE_RED_PROB;
	[System.NonSerialized] public static int SCYTHE_BLUE_PROB;
	[System.NonSerialized] public static int SCYTHE_MAGENTA_PROB;

	static LevelsConfigurator()
	{
		SetStage(1);
	}

	/// <summary>
	/// Sets the values of the given stage (1 is the first).
	/// </summary>
	public void Init(int stage)
	{
		SetStage(stage);
	}

	/// <summary>
	/// Makes the new stage harder, up to the cap at MAX_STAGE.
	/// </summary>
	public void LevelUp(int stage)
	{
		SetStage(stage);
	}

	public void Reset()
	{
		SetStage(1);
	}

	public void Clear()
	{
		SetStage(1);
	}

	/// <summary>
	/// The one rule: each graded value goes in even steps from its first-stage value to its cap.
	/// The last value of a band is what is left of 100, so the band always adds to 100.
	/// </summary>
	private static void SetStage(int stage)
	{
		int step = Mathf.Clamp(stage - 1, 0, MAX_STAGE - 1);

		// More short pieces, so more joins where gaps and steps can fall.
		BLOCK_30_PROB = Grade(20, 10, step);
		BLOCK_15_PROB = Grade(30, 20, step);
		PLAT_FULL_10_PROB = Grade(30, 35, step);
		PLAT_FULL_5_PROB = 100 - BLOCK_30_PROB - BLOCK_15_PROB - PLAT_FULL_10_PROB;

		// First stage: mostly flat, few short gaps, no wide ones.
		HIGH_HEIGHT_PLAT_PROB = Grade(10, 40, step);
		LOW_HEIGHT_PLAT_PROB = 100 - HIGH_HEIGHT_PLAT_PROB;
		HIGH_DIST_PLAT_PROB = Grade(0, 20, step);
		MID_DIST_PLAT_PROB = Grade(10, 30, step);
		LOW_DIST_PLAT_PROB = 100 - HIGH_DIST_PLAT_PROB - MID_DIST_PLAT_PROB;

		ROCK_PROB = Grade(20, 50, step);
		FORK_PROB = Grade(10, 40, step);
		QCUBE_PROB = 25;

		// Pumpkin 20 and zombie 30 at first, 30 and 50 at the cap; the rest of the slots get coins.
		PUMPKIN_PROB = Grade(20, 30, step);
		ZOMBIE_PROB = Grade(30, 50, step);
		PUMPKIN_TYPE_01_PROB = 50;
		BIG_ZOMBIE_PROB = Grade(5, 35, step);

		// The twelve types add to 100.
		ZOMBIE_TYPE_BIOHAZARD_PROB = 9;
		ZOMBIE_TYPE_DOCTOR_PROB = 9;
		ZOMBIE_TYPE_MAID_PROB = 9;
		ZOMBIE_TYPE_MUMMY_PROB = 9;
		ZOMBIE_TYPE_NURSE_PROB = 8;
		ZOMBIE_TYPE_PIRATE_PROB = 8;
		ZOMBIE_TYPE_QUEEN_PROB = 8;
		ZOMBIE_TYPE_REPAIRMAN_PROB = 8;
		ZOMBIE_TYPE_ROCKMAN_PROB = 8;
		ZOMBIE_TYPE_WHITECOLLAR_PROB = 8;
		ZOMBIE_TYPE_ZOMBIEBOY_PROB = 8;
		ZOMBIE_TYPE_ZOMBIEROBOT_PROB = 8;

		// The six add to 100.
		STAR_PROB = 20;
		MAGNET_PROB = 20;
		CROW_PROB = 15;
		SCYTHE_RED_PROB = 20;
		SCYTHE_BLUE_PROB = 10;
		SCYTHE_MAGENTA_PROB = 15;
	}

	// From first (step 0) to cap (step MAX_STAGE - 1). For example, 10 to 40 gives 25 at step 4.
	private static int Grade(int first, int cap, int step)
	{
		return first + (cap - first) * step / (MAX_STAGE - 1);
	}
}
