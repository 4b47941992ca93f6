/*
 * Projectile that pushes itself forward every physics step, dies after waitTime seconds, and on
 * any collision spawns a random explosion prefab and destroys itself.
 */
using UnityEngine;

public class rocket : MonoBehaviour {
	public float speed=100;
	public float waitTime = 5;
	public GameObject[] explosions;
	void Start () {
		Destroy(this.gameObject, waitTime);
	}
	

	void FixedUpdate () {
	// Adds thrust along local forward every physics step.
	GetComponent<Rigidbody>().AddRelativeForce(0,0,speed);
	}
	void OnCollisionEnter () {
		Instantiate(explosions[Random.Range(0, explosions.Length)],transform.position,Quaternion.identity);
		Destroy(this.gameObject);
	}


}
