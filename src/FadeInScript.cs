/*
 * Fades a UI element in from full transparency to the colour it started with. Start uses the
 * TextMeshProUGUI on the same object when there is one, otherwise the Image. It stores the
 * original colour as the target, zeroes the alpha, picks a random speed and starts an MEC
 * coroutine tied to this GameObject. After waitTime, each frame the coroutine scales speed by
 * mutiplier and lerps toward the target until the alpha is within 0.01.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MEC;
using System;
using TMPro;
using UnityEngine.UI;

public class FadeInScript : MonoBehaviour
{
    public float minSpeed = 0.1f;
    public float maxSpeed = 1.0f;
    /// <summary>
    /// Applied to speed every frame: above 1 the fade speeds up, below 1 it slows down.
    /// </summary>
    public float mutiplier = 1.0f;
    float speed;
    Color targetColor;
    TextMeshProUGUI guiT;
    public float waitTime = 0.0f;

    // Start is called before the first frame update
    void Start()
    {
        guiT = GetComponent<TextMeshProUGUI>();
        if (guiT)
        {
            Color col = guiT.color;
            targetColor = col;
            guiT.color = new Color(col.r, col.g, col.b, 0.0f);

            speed = UnityEngine.Random.Range(minSpeed, maxSpeed);
            // CancelWith ties the coroutine to this GameObject, so the fade stops with it.
            Timing.RunCoroutine(FadeIn().CancelWith(gameObject));
            return;
        }


        // Reached only when there is no TextMeshProUGUI, so this object is expected to carry an
        // Image.
        Image image = GetComponent<Image>();
        Color c = image.color;
        targetColor = c;
        c = new Color(c.r, c.g, c.b, 0.0f);
        image.color = c;
        speed = UnityEngine.Random.Range(minSpeed, maxSpeed);
        Timing.RunCoroutine(FadeInImage(image).CancelWith(gameObject));
    }


    IEnumerator<float> FadeInImage(Image image)
    {
        yield return Timing.WaitForSeconds(waitTime);
        while (image != null && Math.Abs(image.color.a - targetColor.a) > 0.01)
        {
            speed *= mutiplier;
            // Color.Lerp clamps speed to 1. With speed 0.5 and mutiplier 1, alpha goes 0, 0.5,
            // 0.75 and so on, and the gap toward a target alpha of 1 drops under 0.01 after 7
            // frames.
            image.color = Color.Lerp(image.color, targetColor, speed);
            yield return 0;
        }


    }

    IEnumerator<float> FadeIn()
    {
        yield return Timing.WaitForSeconds(waitTime);
        // The null check ends the loop if the text component is destroyed mid-fade.
        while (guiT != null && Math.Abs(guiT.color.a - targetColor.a) > 0.01)
        {
            speed *= mutiplier;
            guiT.color = Color.Lerp(guiT.color, targetColor, speed);
            yield return 0;
        }

    }

}
