/*
 * Tracks a barrel's health and, once damage drives it below zero, spawns an explosion and destroys
 * the barrel.
 */
using UnityEngine;

namespace TacticalAI {
    public class ExplosiveBarrelScript : MonoBehaviour {

        public float health = 50.0f;
        public GameObject explosion;
        /// <summary>
        /// Guards against a second detonation before the deferred Destroy takes effect.
        /// </summary>
        private bool exploded = false;

        void Damage(float damage) {
            health -= damage;
            if(health < 0.0f && !exploded) Detonate();
        }

        void SingleHitBoxDamage(float damage) {
            health -= damage;
            if (health < 0.0f && !exploded) Detonate();
        }

        private void Detonate() {
            exploded = true;
            if(explosion) Instantiate(explosion, this.transform.position, this.transform.rotation);
            Destroy(this.gameObject);
        }
    }
}
