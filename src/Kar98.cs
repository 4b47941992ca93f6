/*
 * A bolt-action rifle controller for a Unity weapon object. Each frame it reads input, eases the
 * main and weapon camera fields of view toward aim or hip targets, moves the model between normal,
 * aim, run and retracted poses, and decides whether firing is allowed. A shot hands the muzzle,
 * spread and stats to a raycastfire component, and MEC coroutines play the fire, bolt, reload,
 * grenade and melee sequences, timed by animation clip lengths. Gating rests on shared flags
 * (canfire, canaim, canreload, isreloading, retract) and on the Animation component being idle,
 * and clip and reserve counts are mirrored into a weaponselector that onstart fetches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MEC;

public class Kar98 : MonoBehaviour
{
    /// <summary>
    /// Update eases the main camera toward aimFOV or normalFOV and the weapon camera toward the
    /// matching weapon value.
    /// </summary>
    public float aimFOV = 45.0f;
    public float normalFOV = 65.0f;
    public float weaponnormalFOV = 32.0f;
    public float weaponaimFOV = 20.0f;
    public float speed = 2.0f;
    /// <summary>
    /// This and damage, range and force are copied to the raycastfire component once, in onstart.
    /// </summary>
    public int projectilecount = 1;
    /// <summary>
    /// Overwritten every frame that is neither retracted nor running, by spreadAim or spreadNormal,
    /// and pushed to the firer before each shot.
    /// </summary>
    public float inaccuracy = 0.02f;
    public float spreadNormal = 0.08f;
    public float spreadAim = 0.02f;
    public float force = 500.0f;
    public float damage = 50.0f;
    public float range = 100.0f;
    public float fireAnimSpeed = 1.1f;
    /// <summary>
    /// Reserve rounds outside the clip. currentammo is what is loaded.
    /// </summary>
    public int ammo = 200;
    public int currentammo = 20;
    /// <summary>
    /// Start overwrites this with currentammo, so the starting load becomes the capacity.
    /// </summary>
    public int clipSize = 20;
    public float runXrotation = 20.0f;
    public Vector3 normalposition;
    public Vector3 aimposition;
    public Vector3 runposition = new Vector3(0, 0, 0);
    public Vector3 retractPos;
    public AudioSource myAudioSource;
    public AudioSource fireAudioSource;
    public AudioClip emptySound;
    public AudioClip[] fireSounds;
    public AudioClip readySound;
    public AudioClip reloadSound;
    public AudioClip boltactionSound;
    public AudioClip toReloadSound;
    public AudioClip reloadOnceSound;
    public AudioClip reloadLastSound;
    /// <summary>
    /// Passed to camerarotate.dorecoil. It is 1 while aiming and 5 from the hip, and keeps its last
    /// value while running or retracted.
    /// </summary>
    float recoil = 0.0f;
    public AnimationClip fireAnim;
    public AnimationClip boltactionAnim;
    public AnimationClip reloadAnim;
    public AnimationClip toReloadAnim;
    public AnimationClip reloadOnceAnim;
    public AnimationClip reloadLastAnim;
    public AnimationClip readyAnim;
    public AnimationClip hideAnim;

    public GameObject shell;
    public Transform shellPos;
    /// <summary>
    /// Seconds between starting a bolt action or full reload and spawning the casing.
    /// </summary>
    public float shellejectdelay;
    public Transform muzzlesmoke;
    public Transform muzzle;
    public Transform clipShell;
    public Transform meleeweapon;
    public Camera weaponcamera;
    public Transform recoilCamera;
    public float runYrotation = 0.0f;
    /// <summary>
    /// The target fields of view that Update lerps the cameras toward.
    /// </summary>
    float nextField;
    float weaponnextfield;
    bool canaim = true;
    bool canfire = true;
    Vector3 wantedrotation;
    /// <summary>
    /// Set by the grenade and melee coroutines. While set, the weapon moves to retractPos and can
    /// neither fire nor aim.
    /// </summary>
    bool retract = false;
    bool canreload = true;
    bool isreloading = false;
    public Transform grenadethrower;
    public Transform rayfirer;
    public Transform player;
    raycastfire weaponfirer;
    playercontroller playercontrol;
    weaponselector inventory;
    camerarotate cameracontroller;
    Animation myanimation;

    /// <summary>
    /// The rayfirer, player and recoilCamera transforms must be assigned, because their components
    /// are fetched here.
    /// </summary>
    void Awake()
    {
        weaponfirer = rayfirer.GetComponent<raycastfire>();
        playercontrol = player.GetComponent<playercontroller>();
        myanimation = GetComponent<Animation>();
        cameracontroller = recoilCamera.GetComponent<camerarotate>();
    }

    /// <summary>
    /// onstart must run here, because it is what fetches the weaponselector that Update uses each
    /// frame.
    /// </summary>
    void Start()
    {
        clipSize = currentammo;
        nextField = normalFOV;
        weaponnextfield = weaponnormalFOV;
        myanimation.Stop();
        onstart();
    }

    void Update()
    {
        if (Input.GetButton("Reload") && currentammo != clipSize && ammo > 0)
        {
            reload();
        }

        // With speed 2 at 60 fps, this is about 0.033 units per frame.
        float moveamount = speed * Time.deltaTime;
        // Lerp with t = deltaTime * 2 is exponential easing. At 60 fps each frame closes about
        // 3.3% of the remaining gap.
        float currentamount = Mathf.Lerp(Camera.main.fieldOfView, nextField, Time.deltaTime * 2);
        float weaponamount = Mathf.Lerp(weaponcamera.fieldOfView, weaponnextfield, Time.deltaTime * 2);
        Camera.main.fieldOfView = currentamount;
        weaponcamera.fieldOfView = weaponamount;
     
        inventory.currentammo = currentammo;

        
        // lastGrenade is stamped before the coroutine starts, so holding the button can't fire a
        // second throw within one second.
        if (Input.GetButton("ThrowGrenade") && !myanimation.isPlaying && inventory.grenade > 0 && Time.timeSinceLevelLoad > inventory.lastGrenade + 1.0f)
        {
            inventory.lastGrenade = Time.timeSinceLevelLoad;

            Timing.RunCoroutine(setThrowGrenade().CancelWith(gameObject));
        }

        if (Input.GetButton("Melee") && !myanimation.isPlaying)
        {
            Timing.RunCoroutine(setMelee().CancelWith(gameObject));
        }
        // Pose priority is retracted first, then running, then aiming or hip. The retract branch
        // leaves wantedrotation as it was.
        if (retract)
        {
            canfire = false;
            canaim = false;
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, retractPos, moveamount * 2.0f);
            weaponnextfield = weaponnormalFOV;
            nextField = normalFOV;
        }
        else if (playercontrol.running)
        {

            canfire = false;
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, runposition, moveamount);
            wantedrotation = new Vector3(runXrotation, runYrotation, 0);
            weaponnextfield = weaponnormalFOV;
            nextField = normalFOV;
        }
        else if (!retract)
        {
            canfire = true;
            wantedrotation = Vector3.zero;
            // Aim accepts either the button or the analog axis past 0.1.
            if ((Input.GetButton("Aim") || Input.GetAxis("Aim") > 0.1) && canaim == true && playercontrol.running == false) 
            
            {
                inaccuracy = spreadAim;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, aimposition, moveamount);
                weaponnextfield = weaponaimFOV;
                nextField = aimFOV;
                recoil = 1;
            }
            else
            {
                inaccuracy = spreadNormal;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, normalposition, moveamount);
                weaponnextfield = weaponnormalFOV;
                nextField = normalFOV;
                recoil = 5;
            }
        }

        // The rotation eases toward the run tilt or back to zero at three times the move rate.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(wantedrotation), moveamount * 3);

        if (currentammo == 0 || currentammo <= 0)
        {
            if (ammo <= 0) //out of ammo
            {
                canfire = false;
                canreload = false;
                // The empty click plays only while the audio source is silent, so holding the
                // trigger repeats it once per clip length instead of every frame.
                if ((Input.GetButton("Fire1") || Input.GetAxis("Fire1") > 0.1) && !myAudioSource.isPlaying)
                {
                    myAudioSource.PlayOneShot(emptySound);
                }
                else
                {
                    canreload = true;
                }
            }
            else //clip empty
            {
                // reload guards itself, so calling it every frame starts only one reload.
                reload();
            }
        }

        

        if (!isreloading && canfire)
        {
            // The crosshair is hidden while the aim field of view is the target, and also while
            // reloading or unable to fire.
            if (weaponnextfield == weaponaimFOV)
            {
                inventory.showAIM(false);
            }
            else
            {
                inventory.showAIM(true);
            }
            if (Input.GetButton("Fire1") || Input.GetAxis("Fire1") > 0.1 && canfire == true)
            {
                fire();
                return;
            }
        }
        else
        {
            inventory.showAIM(false);
        }
    }

    /// <summary>
    /// Plays only the hide clip, and changes no flags.
    /// </summary>
    void doRetract()
    {
        myanimation.Play(hideAnim.name);
    }

    /// <summary>
    /// Readies the weapon. It stops any sounds, pushes the stats to the firer, fetches the
    /// weaponselector once and seeds its ammo, then plays the ready clip and sound.
    /// </summary>
    void onstart()
    {
      
        myAudioSource.Stop();
        fireAudioSource.Stop();

        if (weaponfirer == null)
        {
            weaponfirer = rayfirer.GetComponent<raycastfire>();
        }

        weaponfirer.inaccuracy = inaccuracy;
        weaponfirer.damage = damage;
        weaponfirer.range = range;
        weaponfirer.force = force;
        weaponfirer.projectilecount = projectilecount;
      
        if (inventory == null)
        {
            inventory = player.GetComponent<weaponselector>();
            inventory.InitCurrentWeaponAmmo(ammo);
        }
        inventory.showAIM(false);
        myanimation.Stop();

        // When isreloading is still set, this returns after calling reload, so the ready clip,
        // canaim, canfire and the crosshair are left untouched.
        if (isreloading)
        {
            reload();
            return;
        }
        else
        {
            clipShell.gameObject.SetActive(true);
            myAudioSource.clip = readySound;
            myAudioSource.loop = false;
            myAudioSource.volume = 1;
            myAudioSource.Play();
            myanimation.Play(readyAnim.name);
        }
        canaim = true;
        canfire = true;
        inventory.showAIM(true);
    }

    /// <summary>
    /// Fires only while no clip is playing, so the rate of fire is bounded by the fire and bolt
    /// clip lengths. The round is subtracted inside setFire.
    /// </summary>
    void fire()
    {
        if (!myanimation.isPlaying)
        {
            // Kicks the model back 0.01 to 0.05 units along local z. Update's MoveTowards then
            // eases it back.
            float recoilz = Random.Range(-0.05f, -0.01f);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + recoilz);
            cameracontroller.dorecoil(recoil);
            Timing.RunCoroutine(flashthemuzzle().CancelWith(gameObject));
            weaponfirer.currentmuzzle = muzzle;
            weaponfirer.inaccuracy = inaccuracy;
            weaponfirer.fire();

            Timing.RunCoroutine(setFire().CancelWith(gameObject));
            if (currentammo <= 0)
            {
                reload();
            }
        }
    }

    /// <summary>
    /// Both coroutines get the full reload clip length. With a 2 s clip, the clip model is hidden
    /// for the first 0.6 s.
    /// </summary>
    void reload()
    {
        if (!myanimation.isPlaying && canreload && !isreloading)
        {
            Timing.RunCoroutine(setreload(myanimation[reloadAnim.name].length).CancelWith(gameObject));
            Timing.RunCoroutine(deactivateShell(myanimation[reloadAnim.name].length * 0.3f).CancelWith(gameObject));
        }
    }

    void doNormal()
    {
        onstart();
    }

    /// <summary>
    /// Waits, spawns a casing at shellPos, and waits one frame before applying force and torque.
    /// The shell prefab needs a Rigidbody.
    /// </summary>
    IEnumerator<float> ejectshell(float waitTime)
    {
        if (!gameObject)
            yield break;

        yield return Timing.WaitForSeconds(waitTime);
        GameObject shellInstance = Instantiate(shell, shellPos.transform.position, shellPos.transform.rotation);
        yield return Timing.WaitForOneFrame;
        shellInstance.GetComponent<Rigidbody>().AddRelativeForce(30, 80, 0);
        shellInstance.GetComponent<Rigidbody>().AddRelativeTorque(500, 20, 800);
        // Gives a random yaw of up to 90° either way relative to the weapon's local rotation.
        shellInstance.transform.localRotation = transform.localRotation * Quaternion.Euler(0, Random.Range(-90f, 90f), 0);
    }

    IEnumerator<float> deactivateShell(float waitTime)
    {
        clipShell.gameObject.SetActive(false);
        yield return Timing.WaitForSeconds(waitTime);
        clipShell.gameObject.SetActive(true);
    }

    /// <summary>
    /// Locks climbing, weapon switching and aiming for the whole reload. With rounds left, it
    /// inserts them one at a time; with an empty clip, it does a full clip reload.
    /// </summary>
    IEnumerator<float> setreload(float waitTime)
    {
       
        playercontrol.canclimb = false;
        inventory.canswitch = false;
        isreloading = true;
        canaim = false;
        int oldammo = currentammo;
        if (currentammo >= 1)
        {
            myanimation.Play(toReloadAnim.name);
            myAudioSource.clip = toReloadSound;
            myAudioSource.Play();
            yield return Timing.WaitForSeconds(myanimation[toReloadAnim.name].length);
            // Stops one short of full, or of the reserve, so the last round uses its own clip.
            // Example: clipSize 20 with 5 loaded gives 14 single inserts plus the last.
            while (currentammo != clipSize - 1 && ammo > 1)
            {
                myanimation.Play(reloadOnceAnim.name);
                myAudioSource.clip = reloadOnceSound;
                myAudioSource.Play();
                // Each insert moves one round at 40% of the clip and waits out the remaining 60%,
                // so the counter changes mid-animation.
                yield return Timing.WaitForSeconds(myanimation[reloadOnceAnim.name].length * 0.4f);
                ammo--;
                currentammo++;

                inventory.UpdateCurrentWeaponAmmo(ammo);

                yield return Timing.WaitForSeconds(myanimation[reloadOnceAnim.name].length * 0.6f);
            }
            myAudioSource.clip = reloadLastSound;
            myAudioSource.Play();
            myanimation.Play(reloadLastAnim.name);
            yield return Timing.WaitForSeconds(myanimation[reloadLastAnim.name].length * 0.4f);
            ammo--;
            currentammo++;

            inventory.UpdateCurrentWeaponAmmo(ammo);

            yield return Timing.WaitForSeconds(myanimation[reloadLastAnim.name].length * 0.6f);
        }
        else
        {
            myAudioSource.clip = reloadSound;
            myAudioSource.loop = false;
            myAudioSource.volume = 1;
            myAudioSource.Play();
            myanimation.Play(reloadAnim.name);
            // The casing is ejected after shellejectdelay, running alongside the reload.
            Timing.RunCoroutine(ejectshell(shellejectdelay).CancelWith(gameObject));
            yield return Timing.WaitForSeconds(waitTime * 0.5f);
            // oldammo is below 1 here, so with clipSize 20 and 200 in reserve the clip gets 20 and
            // the reserve drops to 180. With only 7 in reserve, Clamp's max wins, so the clip gets
            // 7 and the reserve drops to 0.
            currentammo = Mathf.Clamp(clipSize, (clipSize - oldammo), ammo);
            ammo = ammo - Mathf.Clamp(clipSize, clipSize, ammo);

            inventory.UpdateCurrentWeaponAmmo(ammo);

            yield return Timing.WaitForSeconds(waitTime * 0.5f);
        }
        // The locks set at the start are released only after the last wait completes.
        isreloading = false;
        canaim = true;
        inventory.canswitch = true;
        playercontrol.canclimb = true;
    }

    /// <summary>
    /// Emits one smoke particle, gives the flash a random roll, and shows it for 0.05 s.
    /// </summary>
    IEnumerator<float> flashthemuzzle()
    {
        if (!gameObject)
            yield break;

        muzzlesmoke.GetComponent<ParticleSystem>().Emit(1);
        muzzle.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
        muzzle.gameObject.SetActive(true);
        yield return Timing.WaitForSeconds(0.05f);
        muzzle.gameObject.SetActive(false);
    }

    IEnumerator<float> setFire()
    {
        // Picks a random fire sound with its pitch varied by ±10%.
        fireAudioSource.clip = fireSounds[Random.Range(0, fireSounds.Length)];
        fireAudioSource.pitch = Random.Range(0.9f, 1.1f);
        fireAudioSource.Play();
        myanimation[fireAnim.name].speed = fireAnimSpeed;
        myanimation.Play(fireAnim.name);
        // The round is subtracted as the clip starts, and the reload-or-bolt choice waits until
        // the fire clip ends.
        currentammo -= 1;
        yield return Timing.WaitForSeconds(myanimation[fireAnim.name].length);
        if (currentammo <= 0)
        {
            reload();
        }
        else
        {
            // With rounds left, the bolt clip and the casing ejection follow every shot.
            myAudioSource.clip = boltactionSound;
            myAudioSource.Play();
            myanimation.Play(boltactionAnim.name);
            Timing.RunCoroutine(ejectshell(shellejectdelay).CancelWith(gameObject));
            yield return Timing.WaitForSeconds(myanimation[boltactionAnim.name].length);
        }
    }

    /// <summary>
    /// Retracts the rifle for the length of the grenade thrower's default clip, while its children
    /// receive "throwstuff".
    /// </summary>
    IEnumerator<float> setThrowGrenade()
    {
        retract = true;
        grenadethrower.gameObject.SetActive(true);
        grenadethrower.gameObject.BroadcastMessage("throwstuff");
        Animation mygrenadeanimation = grenadethrower.GetComponent<Animation>();
        yield return Timing.WaitForSeconds(mygrenadeanimation.clip.length);
        retract = false;
        canaim = true;
        grenadethrower.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces the reserve with the given count rather than adding to it.
    /// </summary>
    void pickAmmo(int inventoryAmmo)
    {
        ammo = inventoryAmmo;
    }
    IEnumerator<float> setMelee()
    {
        // Skipped while the melee object is already active, so presses during a swing do nothing.
        if (!meleeweapon.gameObject.activeInHierarchy)
        {
            retract = true;
            meleeweapon.gameObject.SetActive(true);
            meleeweapon.gameObject.BroadcastMessage("melee");
            Animation myknifeanim = meleeweapon.GetComponent<Animation>();
            yield return Timing.WaitForSeconds(myknifeanim.clip.length);
            retract = false;
            canaim = true;
            meleeweapon.gameObject.SetActive(false);
        }
    }
}
