using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MEC;


/// <summary>
/// Crewed mortar for ambush mode. It fires every 2–16 s plus a 2 s crew animation. Each shot also
/// schedules a round dropped near a random enemy.
/// </summary>
public class MortarAction : MonoBehaviour {

	AudioSource myAudio;

	public AudioClip fireSound;

	public Rigidbody mortarPrefab;

	public Transform mortarBarrelEnd;

	GameObject[] crew;

	Quaternion originalRotation;

	int[] enemyTeamIDs;

	int health;

	public float shellVelocity = 1000;
	float angleSlop = 10f;
	public float velocitySlop = 1f;

	void Start(){

		if (GameManagerScript.IsAmbush) {

			SetUpHeavy ( (GameManagerScript.IsDefending == false)? GameManagerScript.AlliedTeamId: GameManagerScript.HostileTeamId );

			return;
		}
	}

	void SetUpHeavy(int hostileTeamID){

		//get health
		this.health = this.GetComponent<AmbushDefenderAppearance> ().characters.Length;

		//cache
		this.myAudio = GetComponent<AudioSource> ();

		//save
		this.originalRotation = this.mortarBarrelEnd.rotation;

		//keep track of the enemy team ID to locate
		this.enemyTeamIDs = new int[] { hostileTeamID };

		//get crew
		this.crew = GetComponent<AmbushDefenderAppearance> ().characters;

		//wait and shoot
		Timing.RunCoroutine (this.WaitAndShoot ().CancelWith (this.gameObject));
	}

	void CrewMemberDied(){

		//crew member died
		this.health--;

		//end game
		if (this.health <= 0) {

			//dead
			Destroy (this);
		}
	}

	IEnumerator<float> WaitAndShoot(){

		//loop while alive
		while(this){

			//wait
			yield return Timing.WaitForSeconds( Random.Range (2f, 16f) );

			//escape
			if (!this) {

				yield break;
			}

			//anim
			foreach (GameObject currentCrew in this.crew) {

				//valid
				if (currentCrew) {

					//animate
					currentCrew.GetComponent<Animator> ().SetTrigger ("fire");
				}
			}

			//animation
			yield return Timing.WaitForSeconds (2f);

			//fire a basic shell
			this.ShootMortarRound ();
		}	
	}

	/// <summary>
	/// 1.5–3.5 s after a barrel shot, drops a shell 200 units above a random enemy. The integer
	/// Random.Range gives an x/z offset of -15 to 14.
	/// </summary>
	IEnumerator<float> SpawnFocusedRound(){

		//wait
		yield return Timing.WaitForSeconds (Random.Range (1.5f, 3.5f));

		//escape
		if (!this) {

			yield break;
		}

		//get targets
		TacticalAI.Target[] currentTargetsFromTeam = TacticalAI.ControllerScript.currentController.GetCurrentTargetsWithIDs (this.enemyTeamIDs);

		//none found
		if (currentTargetsFromTeam.Length == 0) {

			//done
			yield break;
		}

		//pick target
		Transform target = currentTargetsFromTeam [Random.Range (0, currentTargetsFromTeam.Length)].transform;

		//spawn mortar above to prevent jamming issues
		Instantiate (this.mortarPrefab, target.position + new Vector3(Random.Range(-15, 15), 200, Random.Range(-15, 15)), this.mortarPrefab.transform.rotation);
	}

	public void ShootMortarRound(){

		//safety valve
		if (!this) {

			return;
		}

		//fire sound
		this.myAudio.clip = this.fireSound;
		this.myAudio.loop = false;
		this.myAudio.Play ();

		//bomb fx
		this.mortarBarrelEnd.GetComponent<ParticleSystem> ().Play ();

		//deviation
		float velocity = this.shellVelocity + Random.Range (-this.velocitySlop, this.velocitySlop);

		//aim off target
		float pitchSlop = Random.Range (-this.angleSlop, this.angleSlop);
		float yawSlop = Random.Range (-this.angleSlop, this.angleSlop);

		//current barrel angles
		Vector3 gunEulerAngles = this.mortarBarrelEnd.rotation.eulerAngles;

		//compute
		Quaternion slopRotation = Quaternion.Euler (gunEulerAngles.x + pitchSlop, gunEulerAngles.y + yawSlop, 0);

		//set
		this.mortarBarrelEnd.rotation = slopRotation;

		//spawn
		Rigidbody mortarBulletObject = Instantiate (this.mortarPrefab, this.mortarBarrelEnd.position, slopRotation);

		//add forces
		mortarBulletObject.AddForce (this.mortarBarrelEnd.forward * Random.Range (velocity *0.75f, velocity * 1.15f));

		//reset
		this.mortarBarrelEnd.rotation = this.originalRotation;

		//spawn new round
		Timing.RunCoroutine (this.SpawnFocusedRound ().CancelWith (this.gameObject));
	}
}
