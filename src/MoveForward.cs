/*
 * Moves the object along its own forward axis every frame, at a speed picked once between minSpeed
 * and maxSpeed.
 */
using UnityEngine;

public class MoveForward : MonoBehaviour
{
    public float minSpeed = 1f, maxSpeed = 1f;

    private float speed;

    void Start()
    {
        speed = Random.Range(minSpeed, maxSpeed);
    }

    private void Update()
    {
        transform.Translate(Vector3.forward * Time.deltaTime * speed);
    }
}
