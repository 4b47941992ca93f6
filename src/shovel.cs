/*
 * Drives a first-person shovel: it eases the weapon between normal, running and retracted poses
 * and blends both camera FOVs back to their defaults each frame. Fire plays a random swing and
 * sound, then delays the actual hit to the raycastfire component configured in onstart. Grenade
 * and melee input activate separate child objects, setting retract for the length of their
 * animation so this weapon moves aside and cannot fire. The shared weaponselector holds grenade
 * count, grenade cooldown and ammo.
 */
using UnityEngine;
using System.Collections;

public class shovel : MonoBehaviour {
	
	public float speed = 2.0f;
	public float normalFOV = 65.0f;
	public float weaponnormalFOV = 32.0f;
	public float fireAnimSpeed = 1.1f;
	public float inaccuracy = 0.02f;
	public float force = 500.0f;
	public float damage = 50.0f;
	public float range = 2.0f; //knife range
	
	/// <summary>
	/// Set false only while retracting; every other Update and onstart set it back to true.
	/// </summary>
	private bool canfire=true;
	
	public Vector3 normalposition;
	public float runXrotation=20;
	public Vector3 runposition=Vector3.zero;
	
	public Transform player;
	
	private raycastfire weaponfirer;
	
    public AudioSource myAudioSource;
    
    public AudioSource fireAudioSource;
	public AudioClip[] fireSounds;
	public AudioClip readySound;
	public AnimationClip[] fireAnims;
	public AnimationClip readyAnim;
	public AnimationClip hideAnim;
	
	public Vector3 retractPos;

	/// <summary>
	/// True during the grenade and melee coroutines; Update then slides the weapon to retractPos.
	/// </summary>
	private bool retract = false;

	public Transform rayfirer;
	public Transform grenadethrower;
	public float runYrotation=0;
	public Transform meleeweapon;
	
	private Animation myanimation;
	
	void Awake(){
		weaponfirer=rayfirer.GetComponent<raycastfire>();
		playercontrol=player.GetComponent<playercontroller>();
		myanimation=GetComponent<Animation>();
	}
	
	void Start () {
		
		myanimation.Stop();
		onstart();
	}

    /// <summary>
    /// Resets audio, pushes this weapon's melee stats into raycastfire, hides the aim and replays
    /// the ready animation; InitCurrentWeaponAmmo(-1) runs only the first time the weaponselector
    /// is looked up.
    /// </summary>
    void onstart()
    {
        myAudioSource.Stop();
        fireAudioSource.Stop();
		retract = false;
		myanimation.Stop();
		if(weaponfirer==null){
			weaponfirer=rayfirer.GetComponent<raycastfire>();
		}
		weaponfirer.inaccuracy=inaccuracy;
		weaponfirer.damage=damage;
		weaponfirer.range=range; // knife range
		weaponfirer.force=force;
		weaponfirer.projectilecount=1;
		if(inventory==null){
			inventory=player.GetComponent<weaponselector>();
			inventory.InitCurrentWeaponAmmo(-1);
		}
		inventory.showAIM(false);
        myAudioSource.clip = readySound;
        myAudioSource.loop = false; 
        myAudioSource.Play();
		myanimation.Play(readyAnim.name);
		canfire=true;
    }
	
	private weaponselector inventory;
	private playercontroller playercontrol;
	
	void Update () {	
		float translation = speed*Time.deltaTime;
	
		// Held at zero every frame while this weapon is active.
		inventory.currentammo=0;
		
		
		//for zooming the FOV:
		float FOV=Mathf.Lerp(Camera.main.fieldOfView,normalFOV,Time.deltaTime*2);
		float weaponFOV=Mathf.Lerp(weaponcamera.fieldOfView,weaponnormalFOV,Time.deltaTime*2);
		Camera.main.fieldOfView=FOV;
		weaponcamera.fieldOfView=weaponFOV;
		
		//position
		if(retract==true){
			canfire = false;
			transform.localPosition=Vector3.MoveTowards( transform.localPosition , retractPos , 5.0f * Time.deltaTime);
			
		}else{
			if (playercontrol.running)
			{
				canfire=true;
				transform.localPosition=Vector3.MoveTowards(transform.localPosition,runposition,translation);
				wantedrotation=new Vector3(runXrotation,runYrotation,0);
			}else{
				canfire=true;
				wantedrotation=Vector3.zero;
				transform.localPosition=Vector3.MoveTowards(transform.localPosition,normalposition,translation);
			}
		}
		// With speed 2 at 60 fps, t is about 0.1 per frame.
		transform.localRotation=Quaternion.Lerp(transform.localRotation,Quaternion.Euler(wantedrotation),translation*3);
		
		
		
		//throw grenade
		if(Input.GetButton("ThrowGrenade")&& GetComponent<Animation>().isPlaying == false && inventory.grenade>0&&Time.timeSinceLevelLoad> (inventory.lastGrenade+1)){
			inventory.lastGrenade = Time.timeSinceLevelLoad;
			StartCoroutine(setThrowGrenade());
		}
		
		
		//melee
		if(Input.GetButton("Melee") && myanimation.isPlaying == false){
			StartCoroutine(setMelee());
		}
		
		//firing
		if((Input.GetButton("Fire1")&&canfire)||Input.GetAxis("Fire1")>0.1&&canfire){
			fire();
		}
	}
	
	
	
	void fire(){
		// Any playing clip, including the ready animation, blocks a new swing.
		if(!myanimation.isPlaying){
			fireAudioSource.clip = fireSounds[UnityEngine.Random.Range(0, fireSounds.Length)];
			fireAudioSource.pitch = 0.98f + 0.1f*UnityEngine.Random.value;
			fireAudioSource.Play();
			
			//melee animation
			myanimation.clip=fireAnims[UnityEngine.Random.Range(0, fireAnims.Length)];
			myanimation.Play();
			
			//start the bullethole routine
			StartCoroutine(firedelayed(0.3f));
				
				
		}
	}
	
	
	void doRetract(){
		GetComponent<Animation>().Play(hideAnim.name);
	}
	
	void doNormal(){
		// Clears retract and reruns the full onstart reset, including the ready animation.
		retract = false;
		onstart();
	}
	
	private Vector3 wantedrotation;
	public Camera weaponcamera;
	
	IEnumerator firedelayed(float waitTime){
		yield return new WaitForSeconds(waitTime);
		weaponfirer.fireMelee();
	}

	IEnumerator setThrowGrenade()
	{		
		retract = true;
		grenadethrower.gameObject.SetActive(true);
		grenadethrower.gameObject.BroadcastMessage("throwstuff");
		Animation myanim = grenadethrower.GetComponent<Animation>();
		// Waits for the grenade thrower's default clip length before restoring this weapon.
		yield return new WaitForSeconds(myanim.clip.length);
		retract = false;
		grenadethrower.gameObject.SetActive(false);
	}
	
		IEnumerator setMelee()
	{
		if(meleeweapon.gameObject.activeInHierarchy == false)
		{
		retract = true;
		meleeweapon.gameObject.SetActive(true);
		meleeweapon.gameObject.BroadcastMessage("melee");

		// set knife animation
		Animation myanim = meleeweapon.GetComponent<Animation>();
		yield return new WaitForSeconds(myanim.clip.length);
		retract = false;
		meleeweapon.gameObject.SetActive(false);
			}
	}

}
