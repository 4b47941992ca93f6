/*
 * Turns a turret by setting the Animator's "right" and "left" bools; only StopMoving clears them,
 * always both together.
 */
using UnityEngine;

public class FlaK38_Gunner : MonoBehaviour
{
  private Animator myAnim;

  private void Awake()
  {
    myAnim = GetComponent<Animator>();
  }

  private void Update()
  {

  }

  public void MoveTurretRight()
  {
    myAnim.SetBool("right", true);
  }

  public void MoveTurretLeft()
  {
    myAnim.SetBool("left", true);
  }

  public void StopMoving()
  {
    myAnim.SetBool("right", false);
    myAnim.SetBool("left", false);
  }
}
