/*
 * While the firing flag set by ScrollAmmo and cleared by StopAmmo is on, Update scrolls the main
 * texture horizontally.
 */
using UnityEngine;

public class AmmoBeltScroll : MonoBehaviour
{
  public float scrollSpeed = -2f;
  private Renderer rend;

  private bool isFiring;

  // Use this for initialization
  void Start()
  {
    rend = GetComponent<Renderer>();
  }

  // Update is called once per frame
  void Update()
  {
    if (this.isFiring)
    {
      // Offset uses total game time, so resuming jumps ahead.
      float offset = Time.time * scrollSpeed;
      rend.material.SetTextureOffset("_MainTex", new Vector2(-offset, 0));
    }
  }

  public void ScrollAmmo()
  {
    this.isFiring = true;
  }

  public void StopAmmo()
  {
    this.isFiring = false;
  }
}
