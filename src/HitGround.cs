/*
 * Trigger handler that works out which terrain the object has just touched from the other
 * collider's tag. It spawns that terrain's foot effect at this object's position and records the
 * terrain in the static curTerrain, which every instance shares.
 */
using UnityEngine;

public class HitGround : MonoBehaviour
{
    // collider join another collider(trigger event)
    public enum TerrainType
    {
        Undefined = -1,
        Ground = 0,
        Sea,
        Air,
    };

    private GameObject player = null;

    public static TerrainType curTerrain = TerrainType.Undefined;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // Colliders with any other tag set the shared terrain back to Undefined.
        TerrainType type = TerrainType.Undefined;
        if (other.tag == "TerrainGround")
        {
            type = TerrainType.Ground;
        }
        else if (other.tag == "TerrainSea")
        {
            type = TerrainType.Sea;
        }
        else if (other.tag == "TerrainAir")
        {
            type = TerrainType.Air;
        }

        // Runs on every trigger entry whatever the tag, spawning only if the collider carries a
        // FootEffect with an effect set.
        ShowFootEffect(other);

        if (type != curTerrain)
        {
            curTerrain = type;
        }
    }

    void ShowFootEffect(Collider terrain)
    {
        FootEffect curFoot = terrain.GetComponent("FootEffect") as FootEffect;
        if (curFoot)
        {
            GameObject effect = curFoot.GetEffect();
            if (effect)
            {
                Spawner.Spawn(effect, transform.position, transform.rotation);
            }
        }
    }
}
