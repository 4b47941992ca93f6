/*
 * Runs a character's death: gendered death and flesh-hit sounds, a random death animation and
 * speed, a body pusher and blood on random rigidbodies, and a 5-point loss for its team. It then
 * runs a death camera that moves from the head down to the left lower leg, after a circle
 * transition, and drifts slowly back toward the head.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class RandomDeathAnimation : MonoBehaviour
{
    private static readonly int DeathNumber = Animator.StringToHash("DeathNumber");

    [SerializeField]
    private GameObject bloodStream;
    [SerializeField]
    private GameObject cameraObj;
    [SerializeField]
    private GameObject bodyPusher;
    [SerializeField]
    int teamID;

    void Start()
    {
        SoundDistributor distributor = GameManagerScript.GetSoundDistributor();
        var clip = GetComponentInChildren<CharacterInformation>().isMale ? distributor.GetDeathMale() : distributor.GetDeathFemale();
        // The random pitch applies to both one-shot sounds below.
        GetComponent<AudioSource>().pitch = Random.Range(0.9f, 1.1f);
        GetComponent<AudioSource>().PlayOneShot(clip, 1.85f);

        clip = distributor.GetFleshHit();
        GetComponent<AudioSource>().PlayOneShot(clip, 1.35f);

        Transform head = HelperFunctions.FindDeepChild(transform, "Head").transform;
        // The field now holds the spawned camera rather than the prefab, so the death-cam
        // coroutines move this instance.
        cameraObj = Instantiate(cameraObj, head, false);
        cameraObj.transform.localScale = new Vector3(1f, 1f, 1f);
        // The integer overload excludes the upper bound, so DeathNumber is 0 to 4.
        GetComponentInChildren<Animator>().SetInteger(DeathNumber, Random.Range(0, 5));
        GetComponentInChildren<Animator>().speed = Random.Range(0.85f, 1.1f);
        var rigidbodies = GetComponentsInChildren<Rigidbody>();
        Transform randomPart = rigidbodies[Random.Range(0, rigidbodies.Length)].transform;
        Instantiate(bodyPusher, transform, false).transform.position = randomPart.position;
        Transform t = Instantiate(bloodStream, randomPart, false).transform;
        t.rotation = Random.rotation;

        // There is a 20% chance of a second blood stream, which may land on the same part.
        if (Random.Range(0f, 1f) <= 0.2f)
        {
            randomPart = rigidbodies[Random.Range(0, rigidbodies.Length)].transform;
            t = Instantiate(bloodStream, randomPart, false).transform;
            t.rotation = Random.rotation;
        }

        GetComponentInChildren<Animator>().enabled = Random.Range(0f, 1f) <= 0.65f;

        GameManagerScript.GetGameStateManager().ReducePoints(teamID, 5);

        Timing.RunCoroutine(StartDeathCam());
    }

    IEnumerator<float> StartDeathCam()
    {
        yield return Timing.WaitForSeconds(4f);

        // After 4 s the camera leaves the head and goes under the root transform.
        cameraObj.transform.parent = transform;
        GameManagerScript.GetGUIManager().PlayCircleTransition(gameObject);

        yield return Timing.WaitForSeconds(1.8f);

        Transform LowerLeg_L = HelperFunctions.FindDeepChild(transform, "LowerLeg_L").transform;
        // After 1.8 s more the camera moves to a random spot beside and above the left lower leg
        // and is aimed at it once.
        cameraObj.transform.parent = LowerLeg_L;
        cameraObj.transform.position = LowerLeg_L.position + transform.right * Random.Range(0.35f, 0.95f) + Vector3.up * Random.Range(0.2f, 0.35f);
        cameraObj.transform.LookAt(LowerLeg_L.position);

        Timing.RunCoroutine(MoveTowardsEnd().CancelWith(gameObject));
    }

    IEnumerator<float> MoveTowardsEnd()
    {
        Transform head = HelperFunctions.FindDeepChild(transform, "Head").transform;

        Vector3 target_pos = head.position + transform.right * Random.Range(0.3f, 0.95f) + Vector3.up * Random.Range(0.35f, 0.5f);

        // Stops within 0.05 units (0.0025 squared) of the target point. It moves at 0.05 units per
        // second, so a 0.5-unit gap takes about 10 seconds.
        while ((cameraObj.transform.position - target_pos).sqrMagnitude > 0.0025f)
        {
            cameraObj.transform.position = Vector3.MoveTowards(cameraObj.transform.position, target_pos, Time.deltaTime * 0.05f);
            yield return Timing.WaitForOneFrame;
        }
    }
}
