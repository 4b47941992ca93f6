/*
 * Moves a projectile forward each frame and probes ahead with a raycast every 0.1 seconds. A hit
 * snaps it to the hit point, deals damage, spawns effects and deactivates it after a delay. Each
 * enable starts a lifetime timer and both loops as MEC coroutines tagged per instance. Missiles
 * instantiate their effects, while other bullets use a static pool manager. SetAsHoming adds a
 * target to steer toward and detonate at.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;

namespace TacticalAI {
    public class BulletScript : MonoBehaviour {
        [HideInInspector] public string damageMethodName = "Damage";

        public bool isMissile;
        public LayerMask layerMask;
        public GameObject bloodStream;
        public GameObject hitEffect;
        public GameObject hitEffectWater;
        public GameObject missEffect;
        public float speed = 1000.0f;
        public float maxLifeTime = 3.0f;
        public float damage = 16.0f;
        public float bulletForce = 100.0f;
        public string hitEffectTag = "HitBox";
        public float timeToDestroyAfterHitting = 0.5f;

        public float homingTrackingSpeed = 3.0f;
        public float minDistToDetonate = 0.5f;

        private RaycastHit hit;
        private Transform myTransform;
        private Quaternion targetRotation;
        private Transform target;
        private float minDistToDetonateSqr;

        [HideInInspector] public string friendlyTag;

        /// <summary>
        /// Shared by all bullets and set only by non-missile instances in Awake. It is used only on
        /// the non-missile paths.
        /// </summary>
        private static PoolManager _poolManager;
        /// <summary>
        /// Cleared on a hit, which ends the move loop so the bullet stays at the hit point.
        /// </summary>
        private bool canMove;

        void Awake() {
            myTransform = transform;
            if (isMissile) return;
            _poolManager = GameManagerScript.GetPoolManager();
            _poolManager.AddPoolObject(hitEffect, 200);
            _poolManager.AddPoolObject(missEffect, 200);
            _poolManager.AddPoolObject(hitEffectWater, 200);
        }

        private void OnDestroy() {
            canMove = false;
        }

        private void OnEnable() {
            canMove = true;
            GetComponent<TrailRenderer>().Clear();
            // Coroutines are started again on each enable, because a pooled bullet is reused many
            // times; OnDisable ends them, so none outlives the flight it was started for.
            Timing.RunCoroutine(SetTimeToDisable(maxLifeTime), FlightTag);
            Timing.RunCoroutine(_UpdateRaycast(), FlightTag);
            Timing.RunCoroutine(_UpdateMove(), FlightTag);
        }

        private void OnDisable() {
            Timing.KillCoroutines(FlightTag);
        }

        /// <summary>
        /// A per-instance tag, so killing it in OnDisable ends only this bullet's coroutines.
        /// </summary>
        private string FlightTag => "Bullet" + GetInstanceID();

        /// <summary>
        /// Runs once at lifetime expiry from OnEnable and again after a hit. A homing bullet spawns
        /// its hit effect where it is before deactivating.
        /// </summary>
        private IEnumerator<float> SetTimeToDisable(float time) {
            yield return Timing.WaitForSeconds(time);
            if (target) {
                if (isMissile) {
                    Instantiate(hitEffect, myTransform.position, myTransform.rotation);
                } else {
                    var obj = _poolManager.GetPoolObject(hitEffect, myTransform); //explosion
                    if (obj) {
                        obj.GetComponent<PoolingInstance>().StartWaitAndDisable(4, false, 1.0f);
                    }
                }
            }
            if (this.gameObject != null && this.gameObject.activeInHierarchy)
                gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs after a raycast hit. It damages the hit object unless it carries the friendly tag,
        /// picks one impact effect, waits one frame, pushes any rigidbody, then schedules
        /// deactivation.
        /// </summary>
        private IEnumerator<float> ApplyDamage() {
            if (hit.transform.gameObject.tag != friendlyTag) {
                var script = hit.collider.gameObject.GetComponent<HitBox>();
                if (script) {
                    script.Damage(damage);
                    // Blood spawns on 5% of hits. When that first draw fails and the hit leaves
                    // health at or below zero, a second draw gives it another 25% chance.
                    if (Random.Range(0.0f, 1.0f) <= 0.05f || (script.myScript.health <= 0 && Random.Range(0.0f, 1.0f) <= 0.25f)) {
                        CreateHitEffect(bloodStream, hit, true);
                    }
                }
                else {
                    // Without a HitBox, the damage goes by message to the root object, which may
                    // have no receiver, such as an explosive barrel's Damage method.
                    hit.transform.root.gameObject.SendMessage(damageMethodName, damage, SendMessageOptions.DontRequireReceiver);
                    if (hit.transform.CompareTag("HitBox") && Random.Range(0.0f, 1.0f) <= 0.075f)
                        CreateHitEffect(bloodStream, hit, true);
                }
            }

            // Only one effect is chosen: the hit-tag effect first, then water, then the miss
            // effect as a fallback.
            if (hit.transform.gameObject.CompareTag(hitEffectTag) && hitEffect) {
                CreateHitEffect(hitEffect, hit);
            }
            else if (hit.transform.gameObject.CompareTag("Water") && hitEffectWater) {
                CreateHitEffect(hitEffectWater, hit);
            }
            else if (missEffect) {
                CreateHitEffect(missEffect, hit);
            }

            yield return float.NegativeInfinity;

            if (hit.rigidbody) {
                // The impulse is applied at the contact point, so it can also spin the body.
                hit.rigidbody.AddForceAtPosition(myTransform.forward * bulletForce, hit.point, ForceMode.Impulse);
            }

            Timing.RunCoroutine(SetTimeToDisable(timeToDestroyAfterHitting), FlightTag);
        }

        private void CreateHitEffect(GameObject hitEffect, RaycastHit hit, bool setAsParent = false) {
            if (isMissile) {
                Instantiate(hitEffect, myTransform.position, myTransform.rotation);
            }
            else {
                if (!setAsParent) {
                    // Pooled effects are aligned so their up axis matches the surface normal. They
                    // are then spun about that axis by a random whole-degree angle from -90 to 89.
                    var particles = _poolManager.GetPoolObject(hitEffect, hit.point, Quaternion.FromToRotation(Vector3.up, hit.normal));
                    if (!particles) return;
                    particles.GetComponent<PoolingInstance>().StartWaitAndDisable(15, true, 1.0f);
                    particles.transform.localRotation *= Quaternion.Euler(0, Random.Range(-90, 90), 0);
                }
                else {
                    // Instantiated rather than pooled so the effect can move with the hit object
                    // it is parented to.
                    var obj = Instantiate(hitEffect, hit.point, Random.rotation);
                    obj.transform.SetParent(hit.transform);
                    obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }
        }

        private IEnumerator<float> _UpdateMove() {
            while (canMove) {
                transform.Translate(Time.deltaTime * speed * Vector3.forward);

                if (target != null) {
                    var dir = (target.position - transform.position);
                    targetRotation = Quaternion.LookRotation(dir);
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, homingTrackingSpeed * Time.deltaTime);
                    Debug.DrawRay(transform.position, dir.normalized * minDistToDetonate, Color.red);

                    // Compares squared lengths. With minDistToDetonate at 0.5, the threshold is
                    // 0.25, so detonation happens within half a unit.
                    if (dir.sqrMagnitude < minDistToDetonateSqr) {
                        Instantiate(hitEffect, myTransform.position, myTransform.rotation);
                        gameObject.SetActive(false);
                    }
                }

                yield return float.NegativeInfinity;
            }
        }

        private IEnumerator<float> _UpdateRaycast() {
            // The probe length is 15% of speed. At 1000 units per second it is 150 units, which is
            // longer than the 100 units travelled between probes taken 0.1 seconds apart.
            float maxDistance = speed * 0.15f;
            while (this.gameObject && this.gameObject.activeInHierarchy) {
                if (Physics.Raycast(myTransform.position, myTransform.forward, out hit, maxDistance, layerMask.value)) {
                    if (hit.collider.gameObject.CompareTag("FlyByBullet")) {
                        AudioClip clip = GameManagerScript.GetSoundDistributor().GetBulletFlyBy();
                        hit.collider.gameObject.GetComponent<AudioSource>().PlayOneShot(clip);
                    }
                    else {
                        myTransform.position = hit.point;
                        canMove = false;
                        Timing.RunCoroutine(ApplyDamage(), FlightTag);
                        yield break;
                    }
                }
                yield return Timing.WaitForSeconds(0.1f);
            }
        }

        public void SetDistToDetonate(float x) {
            minDistToDetonateSqr = x * x;
        }

        /// <summary>
        /// Must be called for homing to happen. It also fills the squared detonation threshold from
        /// minDistToDetonate.
        /// </summary>
        public void SetAsHoming(Transform t) {
            target = t;
            SetDistToDetonate(minDistToDetonate);
        }
    }
}
