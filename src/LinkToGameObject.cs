/*
 * Captures the linked object's world position and its renderers' materials a quarter second after
 * start, and can later put that position and those materials back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MEC;

public class LinkToGameObject : MonoBehaviour
{

    public GameObject linkedObject;         // The object we are linking to
    private Vector3 startingPos;
    private Material[] mats;

    // Use this for initialization
    void Start()
    {
        Timing.RunCoroutine(StoreLinksWithDelay().CancelWith(gameObject));
    }

    /// <summary>
    /// If linkedObject is missing at start, nothing is captured, and both restore methods return
    /// early because mats stays null.
    /// </summary>
    IEnumerator<float> StoreLinksWithDelay()
    {
        if (!linkedObject)
            yield break;

        yield return Timing.WaitForSeconds(0.25f);

        startingPos = linkedObject.transform.position;
        Renderer[] rends = linkedObject.GetComponentsInChildren<Renderer>();
        mats = new Material[rends.Length];

        for (int i = rends.Length - 1; i >= 0; i--)
        {
            mats[i] = rends[i].material;
        }
    }

    public void RestoreProperties()
    {
        // Nothing is restored before the capture.
        if (mats == null)
            return;

        linkedObject.transform.position = startingPos;
        RestoreRenderers();
    }

    /// <summary>
    /// Materials are reassigned by index, so this depends on GetComponentsInChildren returning the
    /// renderers in the same order as at capture.
    /// </summary>
    public void RestoreRenderers()
    {
        if (!linkedObject)
            return;

        if (mats == null)
            return;

        Renderer[] rends = linkedObject.GetComponentsInChildren<Renderer>();

        for (int i = rends.Length - 1; i >= 0; i--)
        {
            rends[i].material = mats[i];
        }
    }
}
