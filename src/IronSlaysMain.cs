using UnityEngine;
using System.Collections.Generic;

public class IronSlaysMain : MonoBehaviour
{
	public enum SavedType
	{
		Undefined,
		BodyList,
		BoosterList,
		MainWeaponList,
		SubWeaponAList,
		SubWeaponBList,
		CoreList,
	};

	public static bool isLite = false;
	public static bool isGameOvered = false;
	public static int money;
	public static int enegy;

	// What a new game starts with.
	public int startMoney;
	public int startEnegy;

	// Stages unlocked with energy.
	public int UnlockedStage = 0;

	private static IronSlaysMain _instance;

	// Kept in memory only: the owned items (id to level) per part kind, the equip, the stage
	// reached per map and the kills per method and target.
	private Dictionary<SavedType, Dictionary<int, int>> savedLists = new Dictionary<SavedType, Dictionary<int, int>>();
	private int[] savedEquip;
	private int[] mapSavedStage = { 1, 0, 0 };
	private Dictionary<string, int> kills = new Dictionary<string, int>();
	private int itemmallCount = 0;

	void Awake()
	{
		// One instance lives across the levels; the one a reloaded factory brings is dropped.
		if (_instance != null)
		{
			Destroy(gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(gameObject);
		money = startMoney;
		enegy = startEnegy;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public Dictionary<int, int> GetSavedList(SavedType type)
	{
		Dictionary<int, int> list;
		savedLists.TryGetValue(type, out list);
		return list;
	}

	public void AddToList(SavedType type, int id, int level)
	{
		if (!savedLists.ContainsKey(type))
			savedLists[type] = new Dictionary<int, int>();
		savedLists[type][id] = level;
	}

	public void SetSavedEquip(int body, int booster, int mainWeapon, int subWeaponA, int subWeaponB, int core)
	{
		savedEquip = new int[] { body, booster, mainWeapon, subWeaponA, subWeaponB, core };
	}

	// body, booster, main weapon, sub weapon A, sub weapon B, core; null while nothing is saved.
	public int[] GetSavedEquip()
	{
		return savedEquip;
	}

	public int GetMoney()
	{
		return money;
	}

	public int GetEnegy()
	{
		return enegy;
	}

	public void UpdateMoney(int delta)
	{
		money += delta;
	}

	public void UpdateEnegy(int delta)
	{
		enegy += delta;
	}

	// Counts the item mall purchases.
	public void UpdateItemmallCount()
	{
		itemmallCount++;
	}

	public int getMapSavedStage(RobotSelection.AchMapType map)
	{
		return mapSavedStage[(int) map];
	}

	public void SetMapSavedStage(RobotSelection.AchMapType map, int stage)
	{
		mapSavedStage[(int) map] = stage;
	}

	public void AddKill(RobotSelection.AchMethodType method, RobotSelection.AchTargetType target)
	{
		string key = method + "/" + target;
		int count;
		kills.TryGetValue(key, out count);
		kills[key] = count + 1;
	}

	// An achievement is achieved once the kills by its method of its target reach its count.
	public bool GetAchieved(int id)
	{
		GameObject selection = GameObject.Find("RobotSelection");
		if (!selection)
			return false;

		RobotSelection.AchievementProperty achProp = selection.GetComponent<RobotSelection>().GetAchievement(id);
		if (achProp == null)
			return false;

		int count;
		kills.TryGetValue(achProp.methodType + "/" + achProp.targetType, out count);
		return count >= achProp.count;
	}
}
