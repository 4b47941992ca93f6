using UnityEngine;

/// <summary>
/// Has no behaviour; Start and Update are empty.
/// </summary>
public class SoldierManager : MonoBehaviour
{
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {

  }
}
