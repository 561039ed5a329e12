/*
 * Holds a gun's settings in a serializable GunProperty, together with the GameObject that
 * currently owns the gun. Awake fixes the spread angle for multi-bullet guns. SetGunAttrProperty
 * later overwrites the numeric stats from a RobotSelection entry, while type, direction and bullet
 * prefabs keep their inspector values.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
    public enum GunType
    {
        MachineGun = 1,
        ShotGun = 2,
        LaserGun = 3,
        Launcher = 4
    };

    public enum GunDir
    {
        Front = 1,
        Side = 2
    };

    public enum GunPosition
    {
        None = 0,
        Gun = 1,
        ShoulderGun = 2
    }

    [System.Serializable]
    public class GunProperty
    {
        public GunType gunType;
        public int power;
        public GunDir gunDir;
        public float freq;
        public float coolDownInc;
        public float coolDownUsage;
        public float angle;
        public int bulletNum;
        public GameObject bullet;
        public GameObject bullet_super;
    };
    public GunProperty gunProperty;
    
    private GameObject curPlayer;

    void Awake()
    {
        // Only guns firing more than one bullet need a spread angle; a value outside (0, 180]
        // becomes 180, so 0 or 200 turns into 180 while 90 is kept.
        if (gunProperty.bulletNum > 1)
        {
            if (gunProperty.angle >180 || gunProperty.angle <= 0)
            {
                gunProperty.angle = 180;
            }
        }
    }

    /// <summary>
    /// Returns the same instance, so a caller that changes it changes this gun's settings.
    /// </summary>
    public GunProperty GetGunProperty()
    {
        return gunProperty;
    }

    public GunType GetGunType()
    {
        return gunProperty.gunType;
    }

    public GunDir GetGunDir()
    {
        return gunProperty.gunDir;
    }

    /// <summary>
    /// The owner is only stored here and handed back by GetOwner.
    /// </summary>
    public void SetOwner(GameObject owner)
    {
        curPlayer = owner;
    }

    public GameObject GetOwner()
    {
        return curPlayer;
    }

    public void SetGunAttrProperty(RobotSelection.GunAttrProperty attrPty)
    {
        gunProperty.power = attrPty.power;
        gunProperty.freq = attrPty.freq;
        gunProperty.coolDownInc = attrPty.coolDownInc;
        gunProperty.coolDownUsage = attrPty.coolDownUsage;
        gunProperty.angle = attrPty.angle;
        gunProperty.bulletNum = attrPty.bulletNum;
    }
}
