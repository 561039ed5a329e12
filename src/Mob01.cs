/*
 * Drives one enemy through spawn, chase, hit and death while the stage is running. Spawn code sets
 * Spawning or Spawned through SetState, and Update then moves the mob into Attacking. In Attacking
 * it steers toward the player on a CharacterController, and a robot variant holds still to shoot.
 * HitBy and PlayerWielding take away lives and lead to BeingHit or Destroyed, and DestroyMob
 * removes the mob. OnEnable restores the stats saved in Awake, so a reused object starts again
 * from its original values.
 */
using UnityEngine;

public class Mob01 : MonoBehaviour {
	
	/// <summary>
	/// Only Spawning and Spawned can be set from outside; all other changes happen inside this
	/// class.
	/// </summary>
	public enum State {
		Unknown,
		Spawning,
		Spawned,
		Attacking,
		BeingHit,
		Destroyed,
	}
	
	[System.Serializable]
	public class MobRobotAttr
	{
		public float _mobRobotShootRange;
		public float _mobRobotStationaryRange;
		
	}

	public bool _mobRobot = false;
	public MobRobotAttr _mobRobotAttr;	
	private MobRobotShooting _mobRobotShooting;

	/// <summary>
	/// Time spent in Attacking since this component was created; a robot may not fire until it
	/// passes 1 second.
	/// </summary>
	private float _spawnedTime = 0.0f;

	public float gravity;
	public float speed;		// max step distance per second
	public float rotationSpeed;
	
	public GameObject hitEffect;
	public GameObject explodeEffect;
	
	public int lives;
	public int score;
	public int power;

	public Texture icon;
	
	private State state;
	/// <summary>
	/// One field with three uses: it limits how often the target is read, times the recovery from
	/// BeingHit, and holds the moment a Destroyed mob explodes.
	/// </summary>
	private float lastCheckedTime;
	
	private Vector3 targetPos;
	private GameObject player;
	private CharacterController cont;
	private Player playerScript;
	/// <summary>
	/// Compared against a squared distance, so it acts as a squared range; -1 turns the guard check
	/// off.
	/// </summary>
	private float playerSwordAttackRange;
	
	private StartStage stageScript;
	
	private Collider[] colliders;
	private GameObject[] childs;
	private GameObject mobHandle;

	// saved status
	int orgLives;
	int orgScore;
	int orgPower;
	float orgSpeed;
	
	// set "true" after Spawner::Spawn() is called once
	private bool firstSpawn = false;

	void Awake () {
		int numChild = transform.GetChildCount();
		childs = new GameObject[numChild];
		for (int i=0; i<numChild; ++i) childs[i] = transform.GetChild(i).gameObject;
		
		// Cached here because Awake runs before OnEnable, and OnEnable turns these colliders back
		// on.
		colliders = GetComponents<Collider>();
		
		// The values set in the inspector are saved before stageUpgradeAttr or damage changes
		// them, so OnEnable can restore them.
		orgLives = lives;
		orgScore = score;
		orgPower = power;
		orgSpeed = speed;

	}
	
	// Use this for initialization
	void Start () {
		// Guards against a mob that would count as dead before its first hit.
		if (lives <= 0) lives = 1;

		state = State.Unknown;
		lastCheckedTime = 0.0f;
		
		if (_mobRobot)
		{
			_mobRobotShooting = GetComponent<MobRobotShooting>();
			animation.CrossFade("AttackRunGun_F");
		}
		else
		{
			animation.CrossFade("run");
		}
		
		player = GameObject.FindGameObjectWithTag("Player");

		GetPlayerSwordAttackRange();
		
		cont = GetComponent("CharacterController") as CharacterController;
		
		GameObject gObj = GameObject.Find("StartStage");
		if (gObj)
		{
			stageScript = gObj.GetComponent<StartStage>();
		}
		
		colliders = GetComponents<Collider>();
	}

	Vector3 dir;
	
	// Update is called once per frame
	void Update () {
		if (StartStage.stageState != StartStage.StageState.Start)
		{
			return;
		}

		// The mob moves from Spawned to Attacking on the first Update in which the stage is in its
		// Start state.
		if (state == State.Spawned) {
			state = State.Attacking;
		}
		
		if (player) {
			if (state == State.Attacking || state == State.BeingHit) {		
				if (playerSwordAttackRange > 0) {
					float distSqr = Vector3.SqrMagnitude(player.transform.position - transform.position);
					if (distSqr < playerSwordAttackRange) {
						float angle = Vector3.Angle(player.transform.position - transform.position, player.transform.forward);
						// The mob-to-player vector and the player's facing differ by 90° or more,
						// so the player is facing the mob.
						if (angle >= 90 && angle <= 180)	// against the direction of player's sword
						{
							// player wields sword to guard Mob
							Wielding playerWieldingScript = player.GetComponent<Wielding>();
							playerWieldingScript.SetCanWield(true);
						}
					}
				}
			}

			// The target is read at most every 0.1 s, but only Attacking moves lastCheckedTime
			// forward; in other states the target is read every frame.
			if (Time.time > lastCheckedTime + 0.1f) {
				targetPos = player.transform.position;
				if (state == State.Attacking) lastCheckedTime = Time.time;
				
				// initial direction of mob at "spawned"
				dir = MoveTowards(targetPos);
			}
			
			if (state == State.Unknown || state == State.Spawning || state == State.Spawned) {
				// do nothing
			}
			else if (state == State.Attacking) {
				_spawnedTime += Time.deltaTime;
				
				// The mob moves only while the player is in the Unknown or Invincible state; with
				// no player script it stays in place.
				bool bStationary = true;
				if (playerScript) {
					if (playerScript.GetState() == Player.State.Unknown || 
						playerScript.GetState() == Player.State.Invincible) {
						bStationary = false;
					}
				}
				
				if (_mobRobot) 
				{
					float distToTarget = (targetPos - transform.position).magnitude;
					
					// Because of short-circuit evaluation, FireBullet runs only when range,
					// grounding and the 1 s delay all pass, and the mob stops only if a shot was
					// fired.
					if (distToTarget <= _mobRobotAttr._mobRobotShootRange && cont.isGrounded && _spawnedTime > 1.0f && _mobRobotShooting != null && _mobRobotShooting.FireBullet())
					{
						bStationary = true;
					}
					else if (distToTarget <= _mobRobotAttr._mobRobotStationaryRange)
					{
						bStationary = true;
					}
				}
				
				if (!bStationary) 
				{
					if (_mobRobot)
					{
						if (!animation.IsPlaying("AttackRunGun_F"))
						{
							animation.CrossFade("AttackRunGun_F");
						}
					}
					else
					{
						if (!animation.IsPlaying("run"))
						{
							animation.CrossFade("run");
						}					
					}
				}
				else
				{
					if (_mobRobot)
					{
						if (!animation.IsPlaying("Idle"))
						{
							animation.CrossFade("Idle");
						}
					}
					else
					{
						if (!animation.IsPlaying("run"))
						{
							animation.CrossFade("run");
						}					
					}
				}
				
				if (!bStationary)
				{
					// Gravity is scaled by deltaTime with the move, as in the stationary branch.
					Vector3 mov = new Vector3(dir.x * Time.deltaTime, (dir.y + gravity) * Time.deltaTime, dir.z * Time.deltaTime);
					cont.Move(mov);
				}
				else
				{
					// A stationary mob still gets gravity so it stays on the ground.
					cont.Move(new Vector3(0, gravity * Time.deltaTime, 0));
				}
			}
			else if (state == State.BeingHit) {
				// A hit mob returns to Attacking once 0.2 s has passed since HitBy set
				// lastCheckedTime.
				if (Time.time > lastCheckedTime + 0.2f) {
					state = State.Attacking;
					lastCheckedTime = Time.time;
				}
			}
			else if (state == State.Destroyed) {
				// lastCheckedTime was set ahead by HitBy: 0.5 s for a robot, or the length of the
				// die clip, so the explosion waits for that delay.
				if (Time.time > lastCheckedTime) {
					Spawner.Spawn(explodeEffect, transform.position, transform.rotation);
					DestroyMob();
				}
			}

			// out of bound detection
			if (transform.position.y < -100)
			{
				Debug.Log ("mob: free-fall");
				DestroyMob();
			}
		}
		else {
			// No player was found, so the search repeats each frame and the player script and
			// sword range are refreshed when it succeeds.
			player = GameObject.FindGameObjectWithTag("Player");
			if (player)
				playerScript = player.GetComponent<Player>();
			GetPlayerSwordAttackRange();
		}
	}
	
	/// <summary>
	/// Turns the mob toward the target on the ground plane and returns a velocity along its facing.
	/// The velocity is scaled by how well that facing matches the target direction. Example: facing
	/// straight at the target gives speed × 1; a target 90° off or behind gives dot ≤ 0, clamped to
	/// 0, so the mob turns in place.
	/// </summary>
	Vector3 MoveTowards (Vector3 targetPos) {
		Vector3 dir = (targetPos - transform.position);
		dir.y = 0;
		if (dir.sqrMagnitude > 0) {
			transform.rotation = Quaternion.Slerp(transform.rotation, 
			                                      Quaternion.LookRotation(dir), 
			                                      rotationSpeed * Time.deltaTime);
		}

				// Removes pitch and roll so the mob stays upright.
				transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		float curSpeed = Vector3.Dot(forward, dir.normalized);
				curSpeed = Mathf.Clamp01(curSpeed); //-1 ~ 1 --> 0 ~ 1
		dir = forward * speed * curSpeed;
		return dir;
	}
	
	// CharacterController.Move() always returns with collision type CollisionFlags.Sides 
	// when mob collides with booster so that mob can't be detected via OnControllerColliderHit.
	// OnTriggerEnter is used in below:
	void OnTriggerEnter (Collider other) {
		if (!_mobRobot)
		{
			if ((state == State.Attacking || state == State.BeingHit))
			{
				if (other.tag == "Player" || other.tag == "Booster") {
					GameObject collObj = null;
					if (other.tag == "Booster") {
						// The Booster script sits on the parent of the trigger collider, and the
						// collision counts for the booster's owner.
						Booster boosterScript = other.transform.parent.gameObject.GetComponent<Booster>();
						if (boosterScript) {
							collObj = boosterScript.GetOwner();
						}
					}
					else
						collObj = other.gameObject;
					
					bool attacked = false;
					if (collObj != null && playerScript != null) {
						// The mob is used up only when the player accepts the hit.
						attacked = playerScript.GetHit (gameObject, power);
					}
					if (attacked) {
						DestroyMob();
					}
				}
			}
		}
		
	}

	void OnTriggerStay (Collider other) {
		// Repeats the check for as long as the contact lasts, so a player who can't take a hit at
		// first can still be hit later.
		OnTriggerEnter(other);
	}

	/// <summary>
	/// Returns true only in Attacking or BeingHit. Lives go down to a floor of 0: lives 3 with
	/// power 5 gives 0. A surviving mob in Attacking enters BeingHit; a hit during BeingHit does
	/// not restart the 0.2 s timer.
	/// </summary>
	public bool HitBy (GameObject source, int power, RobotSelection.AchMethodType methodType) {
		if (state == State.Attacking || state == State.BeingHit) {
			if (lives >= power) lives -= power;
			else lives = 0;
			
			if (state == State.Attacking) {
				if (_mobRobot)
				{
					animation.Play("Hitted");
				}
				else
				{
					animation.Play("hitted");
				}
			}
			
			Spawner.Spawn(hitEffect, transform.position, transform.rotation);
			
			if (stageScript) {
				stageScript.updateMobHitted();
			}
			
			if (lives > 0) {
				if (state == State.Attacking) {
					state = State.BeingHit;
					lastCheckedTime = Time.time;
				}

				if (_mobRobot)
				{
					animation.CrossFade("Idle");
				}
				else
				{
					animation.CrossFade("idle");
				}
			}
			else if (lives <= 0) {

				if (!_mobRobot)
				{
					animation.CrossFade("die");
				}
				
				// disable colliders so that boosters can pass over it
				foreach (Collider col in colliders) {
					col.enabled = false;	
				}
				
				state = State.Destroyed;
				if (_mobRobot)
				{
					animation.CrossFade("Idle");
					lastCheckedTime = Time.time + 0.5f;
				}
				else
				{
					lastCheckedTime = Time.time + animation["die"].length;
				}
				if (stageScript) {
					RobotSelection.AchTargetType achTargetType = RobotSelection.AchTargetType.Boss;
					if (gameObject.tag != "Boss")
					{
						achTargetType = RobotSelection.AchTargetType.Mob;
					}
					
					stageScript.UpdateKill(methodType, achTargetType, score);
				}
			}
			
			return true;
		}
		return false;
	}

	public State GetState()
	{
		return state;
	}

	public void SetState(State newState)
	{
		// Any other value is ignored.
		if (newState == State.Spawning || newState == State.Spawned)
		{
			state = newState;
		}
	}

	// PlayerWieldingScript::wieldObjects() --> mob
	public void PlayerWielding(GameObject source, float range, int power)
	{
		if (state == State.Attacking)
		{
			// This check is the same as the guard test in Update, but the range comes from the
			// caller.
			float distSqr = Vector3.SqrMagnitude(player.transform.position - transform.position);

			if (distSqr < range)
			{
				float angle = Vector3.Angle(player.transform.position - transform.position, player.transform.forward);
				if (angle >= 90 && angle <= 180)	// against the direction of player's sword
				{
					HitBy(source, power, RobotSelection.AchMethodType.Sword);
				}
			}
		}
	}
	
	public Texture GetIcon()
	{
		return icon;
	}
	
	/// <summary>
	/// Unregisters the mob from the stage, hides its handle, clears it as an auto-aim target, then
	/// releases the object through Spawner. The handle reference is cleared so a repeated call
	/// skips it.
	/// </summary>
	void DestroyMob() {
		StartStage.RemoveMob(gameObject);
		
		if(mobHandle)
		{
			mobHandle.active = false;
			mobHandle = null;
		}

		if (player != null)
		{
			AutoAim autoAimScript = player.GetComponent<AutoAim>();
			if (autoAimScript != null) {
				autoAimScript.ResetTarget(gameObject);
			}
		}

		Spawner.Destroy(gameObject);
	}
	
	public int GetLives()
	{
		return lives;
	}
	
	void OnEnable() {
		// Before the first OnSpawner(true), the whole hierarchy is activated again.
		if (!firstSpawn)
		{
			// these data needs to be reset only for the first time OnEnable() is called.
			gameObject.SetActiveRecursively(true);
		}
		
		foreach (Collider col in colliders) {
			if (col) col.enabled = true;	
		}
		
		lives = orgLives;
		speed = orgSpeed;
		score = orgScore;
		power = orgPower;
		
		state = State.Unknown;
		lastCheckedTime = 0.0f;
		
		animation.wrapMode = WrapMode.Loop;
		if (_mobRobot)
		{
			animation.CrossFade("AttackRunGun_F");
		}
		else
		{
			animation.CrossFade("run");
		}
		
		player = GameObject.FindGameObjectWithTag("Player");
		if (player != null) {
			playerScript = player.GetComponent<Player>();
		}
		
		GetPlayerSwordAttackRange();
	}

	void OnDisable () {
		// Moves the disabled object to a fixed point high above the origin.
		transform.position = new Vector3(0, 500, 0);
	}
	
	public void SetMobHandle(GameObject handle)
	{
		mobHandle = handle;
	}
	
	void OnSpawner(bool value) {
		if (value && !firstSpawn)
		{
			firstSpawn = true;
		}
	}
	
	void GetPlayerSwordAttackRange() {
		if (player) {
			// When the player has AutoAim, the guard check in Update is turned off.
			AutoAim autoAimScript = player.GetComponent<AutoAim>();
			if (autoAimScript) {
				playerSwordAttackRange = -1;
			}
			else {
				playerSwordAttackRange = playerScript.GetSwordAttackRange();
			}
		}
	}
	
	public int getPower() {
		return power;
	}
	
	/// <summary>
	/// Adds to the current values. Example: lives 10 at stage 3 with a multiplier of 0.5 gives 10 +
	/// round(10·2·0.5) = 20; stage 1 changes nothing. OnEnable later restores the values saved in
	/// Awake.
	/// </summary>
	public void stageUpgradeAttr(int stage, MobUpgradeData mobUpgradeData) {
		lives += Mathf.RoundToInt(lives * (stage-1) * mobUpgradeData._lifeMultiplier);
		power += Mathf.RoundToInt(power * (stage-1) * mobUpgradeData._powerMultiplier);
		score += Mathf.RoundToInt(score * (stage-1) * mobUpgradeData._scoreMultiplier);
		speed += speed * (stage-1) * mobUpgradeData._speedMultiplier;
	}
}
