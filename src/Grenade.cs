/*
 * Ties the active state of its child objects to its own: Awake caches them, enabling turns them
 * on, and disabling turns them off and moves the object back to the origin with no rotation.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
	private GameObject[] childs = null;

	void Awake()
	{
		// Awake runs before the first OnEnable, so the array is filled before it is read; children
		// added later are not tracked.
		childs = new GameObject[transform.GetChildCount()];
		for (int i = 0; i < transform.GetChildCount (); i ++)
		{
			childs[i] = transform.GetChild(i).gameObject;
		}
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	void OnEnable()
	{
		foreach (GameObject obj in childs)
        {
            // Unity's null check skips children destroyed since Awake.
            if (obj)
            {
                obj.active = true;
            }
		}
	}

	void OnDisable()
	{
		foreach (GameObject obj in childs)
        {
            if (obj)
            {
                obj.active = false;
            }
		}
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
	}
}
