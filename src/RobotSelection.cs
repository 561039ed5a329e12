/*
 * Holds the robot part catalogue filled in the inspector, with six part kinds from body to core.
 * It also holds the spec icons, achievements and item mall products, the equipped part id for each
 * kind and the auto-aim choice. Awake takes over from any earlier instance and copies the equip
 * saved in IronSlaysMain. Start then marks parts given by achieved achievements as owned. Lookups
 * by id return null when out of range, and the per-state methods turn a ChooseRobotState into an
 * index by subtracting one.
 */
using UnityEngine;

public class RobotSelection : MonoBehaviour
{
	/// <summary>
	/// Its member names, joined with AchTargetType's as method/target, form the kill-count keys
	/// that IronSlaysMain checks achievements against.
	/// </summary>
	public enum AchMethodType
	{
		Sword,
	};

	public enum AchTargetType
	{
		Mob,
		Boss,
	};

	/// <summary>
	/// Used as an index into IronSlaysMain's stage-reached array, which has three entries, so every
	/// map here needs an entry there.
	/// </summary>
	public enum AchMapType
	{
		Jungle,
		SeaBase,
		FrontLine,
	};

	public enum BoosterType
	{
		Walk,
		Hover,
		Jet,
	};

	/// <summary>
	/// GetSpecIcon finds the entry of specIconArray that has this type.
	/// </summary>
	public enum SpecIconType
	{
		Armor,
		Power,
		Slot,
		Boost,
		Bullet,
		Sword,
		Direction,
	};

	// The price of reaching a level: levelUpAttr[level - 1].
	[System.Serializable]
	public class LevelUpAttr
	{
		public int reqMoney;
		public int reqEnegy;
	}

	// A robot that needs another robot (reqRobotIndex) at reqRobotLevel before it can be bought.
	[System.Serializable]
	public class UnlockAttr
	{
		public bool unlocked;
		public int reqRobotIndex;
		public int reqRobotLevel;
		public Texture unlockTexture;
	}

	// textures[0] is the title, textures[1..3] the three icons (Bullet has the launcher at [4]).
	[System.Serializable]
	public class SpecIcon
	{
		public SpecIconType type;
		public Texture[] textures;
	}

	// Achieved when count targets of the kind are killed by the method.
	[System.Serializable]
	public class AchievementProperty
	{
		public Texture icon;
		public Texture desc;
		public AchMethodType methodType;
		public AchTargetType targetType;
		/// <summary>
		/// Compared as at least, so a count of 0 is achieved from the start and 3 needs three
		/// kills.
		/// </summary>
		public int count;
	}

	[System.Serializable]
	public class ItemMallProductProperty
	{
		public string requestProductIdentifier;
		public float requestProductPrice;
	}

	[System.Serializable]
	public class GunAttrProperty
	{
		public int power;
		public float freq;
		public float coolDownInc;
		public float coolDownUsage;
		public float angle;
		public int bulletNum;
	}

	[System.Serializable]
	public class SwordProperty
	{
		public GameObject sword;
		public int level;
	}

	// What every part has: its slot textures, how it is acquired and its levels.
	// enabledLevel > 0 means owned.
	[System.Serializable]
	public class AttrItem
	{
		public Texture[] textures;
		public Texture subTitleTexture;
		public int enabledLevel;
		/// <summary>
		/// -1 means no achievement gives the part; Start only checks ids of 0 and up.
		/// </summary>
		public int achievementId = -1;
		public int itemMallId = -1;
		/// <summary>
		/// Empty by default, so getLevelUpAttr gives null for every level until entries are set.
		/// </summary>
		public LevelUpAttr[] levelUpAttr = new LevelUpAttr[0];

		/// <summary>
		/// With three entries, levels 1 to 3 give entries 0 to 2, and level 0 or 4 gives null.
		/// </summary>
		public LevelUpAttr getLevelUpAttr(int level)
		{
			if (level >= 1 && level <= levelUpAttr.Length)
				return levelUpAttr[level - 1];
			return null;
		}

		public void SetEnabledLevel(int level)
		{
			enabledLevel = level;
		}
	}

	[System.Serializable]
	public class AttrBody : AttrItem
	{
		public GameObject displayBody;
		public UnlockAttr unlockAttr = new UnlockAttr();

		public GameObject GetDisplay()
		{
			return displayBody;
		}
	}

	[System.Serializable]
	public class AttrBooster : AttrItem
	{
		public GameObject booster;
		public BoosterType type;
		public int slotCount;

		public int getSlotCount()
		{
			return slotCount;
		}

		public GameObject GetDisplay()
		{
			return booster;
		}
	}

	[System.Serializable]
	public class AttrMainWeapon : AttrItem
	{
		public GameObject gun;
		public Gun.GunType type1;
		public Gun.GunDir type2;
		public SwordProperty swordProperty = new SwordProperty();

		public SwordProperty getSwordProperty()
		{
			return swordProperty;
		}

		public int getSwordLevel()
		{
			return swordProperty.level;
		}

		public GameObject GetDisplay()
		{
			return gun;
		}
	}

	[System.Serializable]
	public class AttrSubWeaponA : AttrItem
	{
		public GameObject subWeapon;
		public Gun.GunType type1;
		public Gun.GunDir type2;

		public GameObject GetDisplay()
		{
			return subWeapon;
		}
	}

	// The right shoulder's sub weapon has the same data as the left one's.
	[System.Serializable]
	public class AttrSubWeaponB : AttrSubWeaponA
	{
	}

	[System.Serializable]
	public class AttrCore : AttrItem
	{
	}

	/// <summary>
	/// Each array's position in AllItems and in selectionIds must stay the same, from Body first to
	/// Core last.
	/// </summary>
	public AttrBody[] attrBodyArray;
	public AttrBooster[] attrBoosterArray;
	public AttrMainWeapon[] attrMainWeaponArray;
	public AttrSubWeaponA[] attrSubWeaponAArray;
	public AttrSubWeaponB[] attrSubWeaponBArray;
	public AttrCore[] attrCoreArray;

	// Two spec icon kinds per part kind.
	public SpecIconType[] bodySpecIcons;
	public SpecIconType[] boosterSpecIcons;
	public SpecIconType[] mainWeaponSpecIcons;
	public SpecIconType[] subWeaponASpecIcons;
	public SpecIconType[] subWeaponBSpecIcons;
	public SpecIconType[] coreSpecIcons;
	/// <summary>
	/// Searched in order by GetSpecIcon, so when two entries share a type the first one is used.
	/// </summary>
	public SpecIcon[] specIconArray;

	public AchievementProperty[] achievementArray;
	public ItemMallProductProperty[] itemmallArray;

	private static RobotSelection _instance;

	// The equipped part ids, one per part kind in StartFactory.ChooseRobotState order (Body first).
	private int[] selectionIds = new int[6];
	/// <summary>
	/// False until SetAutoAim is called; Player reads it in its Awake to decide whether to add
	/// AutoAim.
	/// </summary>
	private bool autoAim;

	void Awake()
	{
		// The factory keeps its selection into the stages; a reloaded factory brings a new one,
		// which replaces the kept one.
		if (_instance != null && _instance != this)
			Destroy(_instance.gameObject);
		_instance = this;

		GameObject mainObj = GameObject.Find("IronSlaysMain");
		// IronSlaysMain is found by its object name. Without it or a saved equip, selectionIds
		// stays six zeros, which picks the first part of every kind.
		int[] equip = mainObj ? (mainObj.GetComponent("IronSlaysMain") as IronSlaysMain).GetSavedEquip() : null;
		// Cloned, so later SetSelectionId calls do not write into IronSlaysMain's saved array.
		if (equip != null)
			selectionIds = (int[]) equip.Clone();
	}

	void Start()
	{
		// A part given by an achievement is owned once the achievement is achieved.
		GameObject mainObj = GameObject.Find("IronSlaysMain");
		if (mainObj)
		{
			IronSlaysMain mainScript = mainObj.GetComponent("IronSlaysMain") as IronSlaysMain;
			foreach (AttrItem[] items in AllItems())
			{
				foreach (AttrItem item in items)
				{
					// Only unowned parts are raised, to level 1, so an owned part keeps its level.
					// GetAchieved finds this component through an object named RobotSelection, so
					// under another name every check here is false.
					if (item.enabledLevel == 0 && item.achievementId >= 0 && mainScript.GetAchieved(item.achievementId))
						item.SetEnabledLevel(1);
				}
			}
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	// The part arrays in StartFactory.ChooseRobotState order (Body first).
	AttrItem[][] AllItems()
	{
		// Builds a new outer array on each call, but the inner arrays are the fields themselves,
		// so SetItemEnabled changes the real parts.
		return new AttrItem[][] { attrBodyArray, attrBoosterArray, attrMainWeaponArray, attrSubWeaponAArray, attrSubWeaponBArray, attrCoreArray };
	}

	public AttrBody[] GetAttrBodies() { return attrBodyArray; }
	public AttrBooster[] GetAttrBoosters() { return attrBoosterArray; }
	public AttrMainWeapon[] GetAttrMainWeapons() { return attrMainWeaponArray; }
	public AttrSubWeaponA[] GetAttrSubWeaponAs() { return attrSubWeaponAArray; }
	public AttrSubWeaponB[] GetAttrSubWeaponBs() { return attrSubWeaponBArray; }
	public AttrCore[] GetAttrCores() { return attrCoreArray; }

	/// <summary>
	/// Out-of-range ids, such as -1, give null instead of throwing.
	/// </summary>
	public AttrBody GetAttrBody(int id) { return id >= 0 && id < attrBodyArray.Length ? attrBodyArray[id] : null; }
	public AttrBooster GetAttrBooster(int id) { return id >= 0 && id < attrBoosterArray.Length ? attrBoosterArray[id] : null; }
	public AttrMainWeapon GetAttrMainWeapon(int id) { return id >= 0 && id < attrMainWeaponArray.Length ? attrMainWeaponArray[id] : null; }
	public AttrSubWeaponA GetAttrSubWeaponA(int id) { return id >= 0 && id < attrSubWeaponAArray.Length ? attrSubWeaponAArray[id] : null; }
	public AttrSubWeaponB GetAttrSubWeaponB(int id) { return id >= 0 && id < attrSubWeaponBArray.Length ? attrSubWeaponBArray[id] : null; }
	public AttrCore GetAttrCore(int id) { return id >= 0 && id < attrCoreArray.Length ? attrCoreArray[id] : null; }

	public int GetBodyId() { return selectionIds[0]; }
	public int GetBoosterId() { return selectionIds[1]; }
	public int GetMainWeaponId() { return selectionIds[2]; }
	public int GetSubWeaponAId() { return selectionIds[3]; }
	public int GetSubWeaponBId() { return selectionIds[4]; }
	public int GetCoreId() { return selectionIds[5]; }

	/// <summary>
	/// A state at or below Undefined gives -1. Otherwise value 1 reads selectionIds[0], so the
	/// state's value must be 1 to 6.
	/// </summary>
	public int GetSelectionId(StartFactory.ChooseRobotState state)
	{
		return state > StartFactory.ChooseRobotState.Undefined ? selectionIds[(int) state - 1] : -1;
	}

	public void SetSelectionId(StartFactory.ChooseRobotState state, int id)
	{
		if (state > StartFactory.ChooseRobotState.Undefined)
			selectionIds[(int) state - 1] = id;
	}

	/// <summary>
	/// Unlike the GetAttr lookups, id is not range-checked here, so it must be a valid index into
	/// that kind's array.
	/// </summary>
	public void SetItemEnabled(StartFactory.ChooseRobotState state, int id, int level)
	{
		if (state > StartFactory.ChooseRobotState.Undefined)
			AllItems()[(int) state - 1][id].SetEnabledLevel(level);
	}

	public SpecIcon GetSpecIcon(SpecIconType type)
	{
		// Linear search; it returns null when no entry has the type.
		foreach (SpecIcon specIcon in specIconArray)
		{
			if (specIcon.type == type)
				return specIcon;
		}
		return null;
	}

	public AchievementProperty[] GetAchievementArray()
	{
		return achievementArray;
	}

	public AchievementProperty GetAchievement(int id)
	{
		// IronSlaysMain.GetAchieved takes the null for an out-of-range id as not achieved.
		if (id >= 0 && id < achievementArray.Length)
			return achievementArray[id];
		return null;
	}

	public void SetAutoAim(bool value)
	{
		// Only a Player whose Awake runs after this call picks up the new value.
		autoAim = value;
	}

	public bool GetAutoAim()
	{
		return autoAim;
	}
}
