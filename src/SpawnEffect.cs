/*
 * Plays a spawn point's particle effect and places one object at a time. SetObject spawns the
 * prefab at this transform, starts the effect with SetStart, registers the object with StartStage,
 * attaches an icon handle when the mob has an icon, and marks the mob Spawning. Then,
 * timeToSpawnMob seconds after the last SetStart, Update switches that mob to Spawned and clears
 * the parent SpawnPoint's used flag. After timeToStop it stops emission but leaves the renderers
 * enabled.
 */
using UnityEngine;

public class SpawnEffect : MonoBehaviour {
	public float timeToStop;
	public float timeToSpawnMob;
	public bool init;							// for test, if init == true, show spawn effect at beginning
	public GameObject mobHandle;
	
	private float startTime;
	private bool spawned;
	private bool shown;
	private ParticleEmitter[] cEmitters; 		// child particle emitter scripts
	private Renderer[] cRenderers; 				// child rendererer scripts
	private SpawnPoint parentScript;
	private GameObject newMob;
	
	void Awake () {
		parentScript = transform.parent.GetComponent<SpawnPoint>();
		cEmitters = gameObject.transform.GetComponentsInChildren<ParticleEmitter>();
		cRenderers = gameObject.transform.GetComponentsInChildren<Renderer>();

		// Unless init is set, the effect starts hidden and silent until the first SetStart.
		if (!init) {
			shown = false;
			foreach (ParticleEmitter em in cEmitters) {
				em.emit = false;
			}
			foreach (Renderer r in cRenderers) {
				r.enabled = false;
			}
		}
	}
	
	// Use this for initialization
	void Start () {
		// Keeps the mob's release no later than the emission stop, e.g. timeToSpawnMob 3 and
		// timeToStop 2 gives 2.
		if (timeToSpawnMob > timeToStop) {
			timeToSpawnMob = timeToStop;
		}
		
		if (init) {
			shown = false;
			SetStart();
		}
	}
	
	// Update is called once per frame
	void Update () {
		// The spawned flag makes this release run once per successful SetObject call.
		if (startTime+timeToSpawnMob <= Time.time && spawned) {
			if (newMob) {
				Mob01 mobScript = newMob.GetComponent<Mob01>();
				if (mobScript) {
					mobScript.SetState(Mob01.State.Spawned);
				}
				newMob = null;
			}
			spawned = false;
			
			if (parentScript) {
				parentScript.SetStatus(false);
			}
		}
		
		if (startTime+timeToStop <= Time.time && shown) {
			foreach (ParticleEmitter em in cEmitters) {
				em.emit = false;
			}
			shown = false;			
		}
	}
	
	public void SetStart() {
		// Each spawn restarts startTime; while shown, the emitters and renderers are left on.
		startTime = Time.time;
		if (!shown) {
			foreach (ParticleEmitter em in cEmitters) {
				em.emit = true;
			}
			foreach (Renderer r in cRenderers) {
				r.enabled = true;
			}
			shown = !shown;
		}
	}
	
	public GameObject SetObject(GameObject spawnObject) {
		// Only a non-null result counts as a spawn; a null return leaves all state untouched and
		// is passed back to the caller.
		GameObject spawnedObject = Spawner.Spawn(spawnObject, transform.position, Quaternion.identity);
		if (spawnedObject) {
			SetStart();				// spawnpoint particle effect
			StartStage.AddMob(spawnedObject);
			
			Mob01 mobScript = spawnedObject.GetComponent<Mob01>();
			if (mobScript) {
				Texture icon = mobScript.GetIcon();
				if (icon) {
					GameObject handle = Spawner.Spawn(mobHandle, Vector3.zero, Quaternion.identity);
					if (handle) {
						ShowIcon showScript = handle.GetComponentInChildren<ShowIcon>();
						if (showScript) {
							showScript.SetTarget(spawnedObject, icon);
						}
						mobScript.SetMobHandle(handle);
					}
				}
				mobScript.SetState(Mob01.State.Spawning);
			}
			spawned = true;
			
			newMob = spawnedObject;
		}
		
		return spawnedObject;
	}
	
}
