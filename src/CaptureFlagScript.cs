/*
 * Runs a timed flag capture. The flag's team depends on IsDefending, and a once-per-second
 * coroutine counts captureTime down while an enemy TargetScript is held as the capturer. Trigger
 * entries, or an overlap poll while no one is capturing, pick the capturer and note whether it is
 * the local player. The GUI shows progress and the flag slides as the count runs. At the halfway
 * point the arm materials switch team, and when the count runs out the team loses flag points and
 * the capture parts are destroyed.
 */
using System.Collections.Generic;
using MEC;
using TacticalAI;
using UnityEngine;

public class CaptureFlagScript : MonoBehaviour
{
    public Material[] matsArms;
    private float captureTime;
    private TargetScript _targetScript;
    private int teamID;
    public Transform flag;
    private bool changedColor;
    public GameObject miniMapMarker;
    private bool playerEntered;
    private float maxCaptureTime = 10f;

    private void Start()
    {
        teamID = GameManagerScript.IsDefending ? GameManagerScript.AlliedTeamId : GameManagerScript.HostileTeamId;
        GetComponentInChildren<TargetScript>().myTeamID = teamID;
        if (!GameManagerScript.IsDefending)
        {
            // When attacking, the window doubles to 20, so the countdown starts at 20.
            maxCaptureTime *= 2;
        }
        captureTime = maxCaptureTime;
        foreach (var t in GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            t.material = matsArms[teamID];
        }
        Timing.RunCoroutine(CaptureCheck().CancelWith(gameObject));
    }

    private IEnumerator<float> CaptureCheck()
    {
        // With a maximum of 10 the loop exits after the tick from -9 to -10, so a capture takes 20
        // occupied ticks, or 40 when attacking. Time counted down is never given back when the
        // capturer leaves.
        while (captureTime >= -maxCaptureTime + 1)
        {
            if (_targetScript)
            {
                GetComponent<AudioSource>().enabled = Time.timeScale > 0.1f;
                captureTime -= 1;
                // Progress runs from 0 to 1: captureTime 10 gives 0, 0 gives 0.5, and -10 gives 1.
                GameManagerScript.GetGUIManager().DisplayFlagCapture(1 - (captureTime + maxCaptureTime) / (2 * maxCaptureTime),
                    playerEntered);
                // The flag sits at x 0 at both ends of the count and at x -8 when captureTime is
                // 0.
                flag.localPosition = new Vector3(-8 * (1 - Mathf.Abs(captureTime / maxCaptureTime)), 0, 0);
                // changedColor makes the team material switch happen only once, at the halfway
                // point.
                if (captureTime <= 0 && !changedColor)
                {
                    changedColor = true;
                    foreach (var t in GetComponentsInChildren<SkinnedMeshRenderer>(true))
                    {
                        var teamAIndex = !GameManagerScript.IsDefending ? GameManagerScript.AlliedTeamId : GameManagerScript.HostileTeamId;
                        t.material = matsArms[teamAIndex];
                    }
                }
            }
            else
            {
                GameManagerScript.GetGUIManager().HideFlagCapture(playerEntered);
                playerEntered = false;
                GetComponent<AudioSource>().enabled = false;
                // With no capturer, soldiers within 10 units go through ColliderEntered, so a unit
                // already standing inside can take over without a fresh trigger entry.
                Collider[] colliders = Physics.OverlapSphere(transform.position, 10, LayerMask.GetMask("Soldier"));
                foreach (var t in colliders)
                {
                    ColliderEntered(t);
                }
            }

            yield return Timing.WaitForSeconds(1.0f);
        }

        GetComponent<AudioSource>().enabled = false;
        IsConquered();
    }

    private void IsConquered()
    {
        GameManagerScript.GetGameStateManager().ReducePointsFlag(teamID);
        GameManagerScript.GetGUIManager().HideFlagCapture(playerEntered);
        playerEntered = false;
        Destroy(miniMapMarker);
        Destroy(GetComponentInChildren<TargetScript>());
        // Destroys only this component, so the trigger callbacks stop while the GameObject stays.
        Destroy(this);
    }
    
    private void OnTriggerEnter(Collider other)
    {
        ColliderEntered(other);
    }

    private void ColliderEntered(Collider other)
    {
        var otherRoot = other.transform.root.gameObject;
        
        var charInfo = otherRoot.GetComponent<CharacterInformation>();
        if (charInfo)   //check if it's one of the ragdolls
        {
            otherRoot = charInfo.parent;    //this check is necessary due to colliders being entered that aren't parented to the root
            if (!otherRoot)  //need to check this again to avoid destroyed object null reference exceptions
            {
                return;
            }
        }
        
        var targetScript = otherRoot.GetComponentInChildren<TargetScript>();
        var pc = otherRoot.GetComponentInChildren<playercontroller>();

        // The local player replaces any AI already capturing, but an AI only fills an empty slot.
        if (pc && pc == GameManagerScript.GetGameStateManager().Playercontroller && targetScript.myTeamID != teamID)
        {
            playerEntered = true;
            _targetScript = targetScript;
        }
        if (!_targetScript && targetScript && targetScript.myTeamID != teamID)
        {
            _targetScript = targetScript;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var otherRoot = other.transform.root.gameObject;
        var targetScript = other.transform.root.gameObject.GetComponentInChildren<TargetScript>();
        if (targetScript)
        {
            if (targetScript == _targetScript)
            {
                _targetScript = null;
            }
        }

        if (otherRoot.GetComponentInChildren<playercontroller>() == GameManagerScript.GetGameStateManager().Playercontroller)
        {
            GameManagerScript.GetGUIManager().HideFlagCapture(true);
            playerEntered = false;
        }
    }
}
