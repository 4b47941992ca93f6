using UnityEngine;
using System.Collections.Generic;
using MEC;


/// <summary>
/// Crewed machine gun that acts only in ambush mode. It picks targets, turns toward them, fires
/// bursts, recharges, and goes silent once the crew count reaches zero.
/// </summary>
public class GermanMG42_Control : MonoBehaviour {

	public MachineGunner myGunner;

	public MG_Loader myLoader;

	public AmmoBelt myAmmoBelt;

	public AmmoBeltScroll myAmmoScroll;

	public float fireRate = 0.1f;

	public ParticleSystem[] myFireFx;

	AudioSource myAudio;

	public AudioClip fireLoopSound;

	public AudioClip ceaseFireSound;

	public AudioClip chargingHandleSound;

	int[] enemyTeamIDs;

	Transform target;

	float ammoSeconds;

	public GameObject bulletObject;

	public Transform bulletSpawn;

	bool isFiring;

	PoolManager poolManager;

	int health;

	[SerializeField]
	LayerMask layerMask;

	void Start(){

		if (GameManagerScript.IsAmbush) {

			//enemy/allied have opposite values depending on the defender or attacker
			SetUpHeavy ((GameManagerScript.IsDefending == false) ? GameManagerScript.AlliedTeamId : GameManagerScript.HostileTeamId);
			return;
		}
	}

	void SetUpHeavy(int hostileTeamID){

		//cache
		this.myAudio = GetComponent<AudioSource> ();

		// Health is the crew size. Each CrewMemberDied call removes one, so the gun stops after
		// the last crew member dies.
		this.health = this.GetComponent<AmbushDefenderAppearance> ().characters.Length;

		//get bullet pool manager
		this.poolManager = GameManagerScript.GetPoolManager ();

		//add bullets to pool
		this.poolManager.AddPoolObject (this.bulletObject, 450);

		//keep track of the enemy team ID to locate
		this.enemyTeamIDs = new int[] { hostileTeamID };

		//find and target enemies when seen
		Timing.RunCoroutine (this.FindTarget ().CancelWith (this.gameObject));

		//rotate to target
		Timing.RunCoroutine (this.RotateToTarget ().CancelWith (this.gameObject), Segment.LateUpdate);

		//wait and fire
		Timing.RunCoroutine (this.FireAndStop ().CancelWith (this.gameObject));
	}

	/// <summary>
	/// Destroy(this) removes only this component. The coroutines still end, because their loops
	/// test `this`, which is false once destroyed.
	/// </summary>
	void CrewMemberDied(){

		//crew member died
		this.health--;

		//end game
		if (this.health <= 0) {

			//stop firing
			this.CeaseFire ();

			//dead
			Destroy (this);
		}
	}

	IEnumerator<float> FindTarget(){

		//execute while alive
		while (this) {

			//periodically find target
			this.FindTargetNow ();

			//wait
			yield return Timing.WaitForSeconds (Random.Range (0.1f, 8f));
		}

		yield break;
	}

	/// <summary>
	/// Weighted random pick: a clear target weighs 1/sqDist and a blocked one weighs 0. Example:
	/// clear targets at 10 and 20 units weigh 0.01 and 0.0025, so the nearer is picked 80% of the
	/// time.
	/// </summary>
	void FindTargetNow(){

		//get targets
		TacticalAI.Target[] currentTargetsFromTeam = TacticalAI.ControllerScript.currentController.GetCurrentTargetsWithIDs (this.enemyTeamIDs);

		//none found
		if (currentTargetsFromTeam.Length == 0) {

			//cannot find a target
			this.target = null;

			//done
			return;
		}

		//total values
		float valueSum = 0;
		Dictionary<TacticalAI.Target, float> targetsToValues = new Dictionary<TacticalAI.Target, float> ();

		//go through all values
		foreach (TacticalAI.Target currentTarget in currentTargetsFromTeam) {

			//get position
			Vector3 position = currentTarget.transform.position;

			//is this direction blocked
			bool isBlocked = Physics.Linecast (position, this.bulletSpawn.transform.position, this.layerMask);

			//sq. distance
			float sqDist = Vector3.SqrMagnitude (position - this.transform.position);

			//value based on distance and whether this is occluded or not
			float currentValue = isBlocked ? 0 : (1 / sqDist);

			//sum up
			valueSum += currentValue;

			//add to list
			targetsToValues [currentTarget] = currentValue;
		}

		//fix divide by zero
		if (valueSum == 0) {

			//choose random
			this.target = currentTargetsFromTeam [Random.Range (0, currentTargetsFromTeam.Length)].transform;

			//done
			return;
		}

		//compute
		float randomValue = Random.Range (0f, valueSum);

		//values loop through
		float stepper = 0;

		//go through list
		foreach (TacticalAI.Target currentTarget in currentTargetsFromTeam) {

			//update stepper
			stepper += targetsToValues [currentTarget];

			//arrives here
			if (randomValue <= stepper) {

				//found enemy
				this.target = currentTarget.transform;

				//done
				return;
			}
		}

		//done
	}

	/// <summary>
	/// Bursts last 0.1–8 s and count toward ammo only when a target exists. At 15 s or more, the
	/// counter resets to zero (the excess is dropped), the gun charges and pauses 1.5 s. Example:
	/// bursts of 6, 5 and 4 s trigger a recharge.
	/// </summary>
	IEnumerator<float> FireAndStop(){

		//execute while alive
		while (this) {

			//random fire length
			float seconds = Random.Range (0.1f, 8f);

			//target
			if (this.target) {

				//fire
				this.FireGun ();

				//ammo
				this.ammoSeconds += seconds;
			}

			//wait
			yield return Timing.WaitForSeconds (seconds);

			//the crew died meanwhile
			if (!this) {

				yield break;
			}

			//stop
			if (this.isFiring) {

				this.CeaseFire ();
			}

			//out of ammo?
			if (this.ammoSeconds >= 15) {

				//reset
				this.ammoSeconds = 0;

				//charge?
				this.ChargeGun ();

				//wait
				yield return Timing.WaitForSeconds (1.5f);
			}

			//wait between spurts of shooting
			yield return Timing.WaitForSeconds (Random.Range (0.1f, 5f));
		}

		yield break;
	}

	/// <summary>
	/// Runs in LateUpdate. Each frame it slerps 3*deltaTime of the way toward the target, then
	/// clamps local yaw to ±35°.
	/// </summary>
	IEnumerator<float> RotateToTarget(){

		//execute while alive
		while (this) {

			//has target
			if (this.target) {

				//how far the target is off?
				Vector3 targetDir = this.target.transform.position - this.myAmmoBelt.gunBarrel.position;

				//valid direction
				if (targetDir != Vector3.zero) {

					//desired direction
					Quaternion lookRot = Quaternion.LookRotation (targetDir);

					//current direction
					Quaternion currentRot = this.myAmmoBelt.gunBarrel.rotation;

					//aim off screen slightly
					Vector3 aimingOffScreenAngle = currentRot.eulerAngles;

					//jitter while firing
					if (this.isFiring) {

						//jitter angle
						aimingOffScreenAngle.y += Random.Range (-3f, 3f);
						aimingOffScreenAngle.x += Random.Range (-3f, 3f);
					}

					//update
					currentRot = Quaternion.Slerp (Quaternion.Euler (aimingOffScreenAngle), lookRot, 3 * Time.deltaTime);

					//update rotation
					this.myAmmoBelt.gunBarrel.rotation = currentRot;

					//clamp
					aimingOffScreenAngle = this.myAmmoBelt.gunBarrel.localEulerAngles;

					//clamp to side
					if (aimingOffScreenAngle.y >= 180 && aimingOffScreenAngle.y < 325) {

						//clamp it
						aimingOffScreenAngle.y = -35;
					} 

					//clamp other side
					else if (aimingOffScreenAngle.y < 180 && aimingOffScreenAngle.y > 35) {

						//clamp it
						aimingOffScreenAngle.y = 35;
					}

					//update rotation
					this.myAmmoBelt.gunBarrel.localEulerAngles = aimingOffScreenAngle;
				}
			}

			//wait one frame
			yield return 0f;
		}

		yield break;
	}

	/// <summary>
	/// Spawns one pooled bullet per fireRate. At 0.1 that is 10 per second. isFiring is checked
	/// before each wait, so one more bullet can spawn after CeaseFire.
	/// </summary>
	IEnumerator<float> ShootBullets(){

		//fire machine gun
		while (this.isFiring) {

			//wait
			yield return Timing.WaitForSeconds (this.fireRate);

			//fire bullet
			this.poolManager.GetPoolObject (this.bulletObject, this.bulletSpawn.position, this.bulletSpawn.rotation);
		}

		yield break;
	}

	public void FireGun(){

		//firing
		this.isFiring = true;

		//visual fx
		foreach (ParticleSystem currentParticleFx in this.myFireFx) {

			//enable
			currentParticleFx.Play ();
		}

		//keep track of ammo
		this.myAmmoScroll.ScrollAmmo ();

		//optional
		if (this.myLoader) {

			//animate
			this.myLoader.GunIsFiring ();
		}

		//fire sound
		this.myAudio.clip = this.fireLoopSound;
		// The looping clip keeps playing until CeaseFire swaps in a non-looping one.
		this.myAudio.loop = true;
		this.myAudio.Play ();

		//bullets
		Timing.RunCoroutine (this.ShootBullets ().CancelWith (this.gameObject));
	}

	public void CeaseFire(){

		//firing
		this.isFiring = false;

		//visual fx
		foreach (ParticleSystem currentParticleFx in this.myFireFx) {

			//disable
			currentParticleFx.Stop ();
		}

		//keep track of ammo
		this.myAmmoScroll.StopAmmo ();

		//optional
		if (this.myLoader) {

			//disable
			this.myLoader.CeaseFire ();
		}

		//fire sound
		this.myAudio.clip = this.ceaseFireSound;
		this.myAudio.loop = false;
		this.myAudio.Play ();
	}

	public void ChargeGun(){

		//optional
		if (this.myGunner) {

			//animate
			this.myGunner.ChargeGun ();
		}

		//fire sound
		this.myAudio.clip = this.chargingHandleSound;
		this.myAudio.loop = false;
		this.myAudio.Play ();
	}
}
