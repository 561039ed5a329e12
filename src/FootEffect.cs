using UnityEngine;

public class FootEffect : MonoBehaviour
{
    public GameObject effect;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns the prefab that HitGround spawns when a foot trigger enters this object's collider.
    /// </summary>
    public GameObject GetEffect()
    {
        return this.effect;
    }
}
