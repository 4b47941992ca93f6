/*
 * After 9 seconds, shows each direct child in hierarchy order for 5 seconds, one at a time, with
 * the coroutine tied to this object through CancelWith.
 */
using MEC;
using UnityEngine;

public class CanvasTutorialPopUp : MonoBehaviour
{
    private void Start()
    {
        Timing.RunCoroutine(EnableDisableChildren().CancelWith(gameObject));
    }

    private System.Collections.Generic.IEnumerator<float> EnableDisableChildren()
    {
        yield return Timing.WaitForSeconds(9f);
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(true);
            yield return Timing.WaitForSeconds(5f);
            child.gameObject.SetActive(false);
        }
    }
}
