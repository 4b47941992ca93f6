/*
 * Drives a mouse weapon picker seen through this camera. Hovering highlights a candidate, the
 * first left click fixes the primary and the next fixes the secondary. With both chosen, a click
 * on the respawn button spawns the player after a one-second transition. The two flags form the
 * stage, gunPrimary and gunSecondary hold the hovered or chosen objects, and SelectWeapon with
 * SetWeapon stores the chosen indices in PlayerPrefs. Cancel off the respawn button, or any click
 * off it once both are chosen, clears every selection. Awake also letterboxes or pillarboxes the
 * camera to 16:9.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class WeaponSelectorScript : MonoBehaviour
{
    public LayerMask layerMask;
    /// <summary>
    /// gunPrimary and gunSecondary hold the weapon under the pointer for the current stage and,
    /// once clicked, the chosen one.
    /// </summary>
    private GameObject gunPrimary, gunSecondary, gunSelected;

    public GameObject idlePlayer;
    public GameObject selectionStuff;
    /// <summary>
    /// Neither flag set means choosing a primary, primarySelected alone means choosing a secondary,
    /// and both set means ready to spawn.
    /// </summary>
    bool primarySelected, secondarySelected;
    public GameObject respawnButton;
    public GameObject weaponSelectionStuff;
    public GameObject playerGUI;

    public Material selectedFadeMaterial;
    private bool isDisabled;
    public GameObject weaponHolder; //unparented object to unparent gun from player hands when entering gui

    void Awake()
    {
        ResetSecondaryOld();
        ResetPrimaryOld();
        isDisabled = primarySelected = secondarySelected = false;
        gunPrimary = gunSecondary = gunSelected = null;

        //WIDESCREEN FIX
        float targetAspect = 16.0f / 9.0f;
        float windowaspect = (float)Screen.width / (float)Screen.height;
        // scaleheight is the window aspect divided by 16:9; a 4:3 window gives 1.333/1.778 = 0.75,
        // so the viewport is full width, 0.75 high and 0.125 from the bottom, leaving bars above
        // and below.
        float scaleheight = windowaspect / targetAspect;
        Camera cam = GetComponent<Camera>();
        
        if (scaleheight < 1.0f) {
            Rect rect = cam.rect;

            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;
            
            cam.rect = rect;
        }
        else {
            // Wider windows get side bars instead; 21:9 gives scaleheight 1.3125, so the width is
            // 0.762 and x is 0.119.
            float scalewidth = 1.0f / scaleheight;
            
            Rect rect = cam.rect;
            
            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;
            
            cam.rect = rect;
        }
    }

    void OnEnable()
    {
        weaponHolder.SetActive(true);
        playerGUI.SetActive(false);
        // When re-entered after both choices, the selection UI and idle player return and the
        // primary's linked gun is faded and stopped again; otherwise both stay hidden.
        selectionStuff.SetActive(secondarySelected);
        idlePlayer.SetActive(secondarySelected);
        if (secondarySelected)
        {
            GameObject gun = gunPrimary.GetComponent<LinkToGameObject>().linkedObject;
            foreach (var renderer in gun.GetComponentsInChildren<Renderer>())
            {
                renderer.material = selectedFadeMaterial;
            }
            gun.GetComponent<Animation>().Stop();
        }
    }

    /// <summary>
    /// Lets the spawn transition play for one second before SpawnPlayer; the GUI switches happen
    /// only after the spawn.
    /// </summary>
    private IEnumerator<float> WaitAndSpawnPlayer()
    {
        GameManagerScript.GetGUIManager().PlaySpawnTransition();
        yield return Timing.WaitForSeconds(1.0f);
        GameManagerScript.GetGameStateManager().SpawnPlayer();
        playerGUI.SetActive(true);
        selectionStuff.SetActive(false);
        weaponSelectionStuff.SetActive(false);
        GameManagerScript.GetGUIManager().gameStates.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (isDisabled)
            return;

        RaycastHit hit;
        Ray ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);

        // Taken on Cancel at any stage, or on either mouse button once both weapons are chosen;
        // Cancel while pointing at the respawn button also spawns.
        if (((secondarySelected && (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))) || Input.GetButtonDown("Cancel")))
        {
            //Start game
      if (Physics.Raycast(ray, out hit, 100, layerMask.value) && hit.collider.gameObject == respawnButton) //Entering game
      {        
        GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetSimpleClick());
        Timing.RunCoroutine(WaitAndSpawnPlayer().CancelWith(gameObject));
      }
      else //back to primary selection
      {
        GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetMapSound());
        GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetDamageMale());
        //no collider, reset everything, also dilect everything
        if (idlePlayer.gameObject.activeInHierarchy)
        {
            // Plays only when the idle player is visible, which happens after the secondary choice
            // or in OnEnable.
            idlePlayer.GetComponentInChildren<RandomIdleAnimation>().PlayDeathAnim();
        }

        selectionStuff.SetActive(false);
        // Flags are cleared first, and ResetSecondaryOld runs while gunPrimary is still set, so
        // its guard can compare against it before ResetPrimaryOld clears the primary.
        secondarySelected = false;
        primarySelected = false;
        ResetSecondaryOld();
        ResetPrimaryOld();
      }
        }
        else //mouse sees everything
        {
      if (Physics.Raycast(ray, out hit, 100, layerMask.value)) // See weapon selection
      {
        GameObject objectHit = hit.collider.gameObject;
        if (secondarySelected)
        {
          if (objectHit == respawnButton)
          {
            // Lighter grey while the respawn button is hovered and darker grey otherwise; the
            // return skips the rest of this frame.
            respawnButton.GetComponent<MeshRenderer>().material.color = new Color(0.5660378f, 0.5660378f, 0.5660378f);
            return;
          }
          respawnButton.GetComponent<MeshRenderer>().material.color = new Color(0.3773585f, 0.3773585f, 0.3773585f);
        }
        else
        {
          if (Input.GetMouseButtonDown(0)) //select primary
          {
            // Clicking the already chosen primary during secondary selection does nothing.
            if (primarySelected && gunPrimary == objectHit)
              return;

            if (primarySelected == false)
            {
                            
              // gunPrimary is set only by the hover branch, so a first click with nothing
              // highlighted is ignored.
              if (!gunPrimary) 
                    return;

              //NewPrimarySelectionStartAnimation!
              var gun = gunPrimary.GetComponent<LinkToGameObject>().linkedObject;
              // Pushes the primary's linked display gun 30 units along the camera's forward, fades
              // it and stops its animation to mark it as chosen.
              gun.transform.position += transform.forward * 30;
              foreach (var renderer in gun.GetComponentsInChildren<Renderer>())
              {
                renderer.material = selectedFadeMaterial;
              }
              gun.GetComponent<Animation>().Stop();

            }
            else
            {
              // On the second click, the primary's linked object gets its renderers restored
              // before the secondary is recorded.
              gunPrimary.GetComponent<LinkToGameObject>().RestoreRenderers();
            }

            // Records the clicked object's name, not the stored gun field, and advances the stage.
            SelectWeapon(objectHit.name);
          }
          else
          {
            // On hover without a click, re-hovering the current candidate or the chosen primary
            // changes nothing.
            if ((gunSecondary == objectHit) || (gunPrimary == objectHit))
              return;

            // The current stage's old candidate is reset before the new one is lit, so only one
            // candidate is highlighted at a time.
            if (primarySelected)
            {
              ResetSecondaryOld();
              gunSecondary = objectHit;
              HighlightWeapon(gunSecondary);
            }
            else
            {
              ResetPrimaryOld();
              gunPrimary = objectHit;
              HighlightWeapon(gunPrimary);
            }

            // The laugh plays on about half of new hovers and only when the source is silent;
            // foley plays on every new hover.
            if(!GetComponent<AudioSource>().isPlaying && Random.Range(0f, 1f) < 0.5)
              GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetDeepLaugh());

            GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetFoley());
          }
        }
      }
      else //not in weapon
      {
        // Moving off every weapon clears the current stage's candidate; once both are chosen,
        // nothing is reset here.
        if (!secondarySelected)
        {
          if (primarySelected)
          {
            ResetSecondaryOld();
          }
          else
          {
            ResetPrimaryOld();
          }
        }
      }   
        }
    }

  /// <summary>
  /// Candidate look of gold tint, 1.25 scale and shown linked object; ResetGun undoes each of
  /// these.
  /// </summary>
  private void HighlightWeapon(GameObject _gun)
  {
    MeshRenderer[] r = _gun.GetComponentsInChildren<MeshRenderer>();
    for (int i = 0; i < r.Length; i++)
    {
      r[i].material.color = new Color(0.69f, 0.53f, 0.19f);
    }
    _gun.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
    _gun.GetComponent<LinkToGameObject>().linkedObject.SetActive(true);
    GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetSimpleClick());
  }

  /// <summary>
  /// Maps the lowercased object name to a weapon index from 0 to 17; an unknown name only logs an
  /// error, yet the stage still advances below.
  /// </summary>
  private void SelectWeapon(string weaponName)
  {
    weaponName = weaponName.ToLower();
    switch (weaponName)
    {
      case "shovel":
        SetWeapon(0);
        break;
      case "colt":
        SetWeapon(1);
        break;
      case "luger":
        SetWeapon(2);
        break;
      case "dualcolt":
        SetWeapon(3);
        break;
      case "kar98":
        SetWeapon(4);
        break;
      case "garand":
        SetWeapon(5);
        break;
      case "trenchgun":
        SetWeapon(6);
        break;
      case "ppsh":
        SetWeapon(7);
        break;
      case "mp40":
        SetWeapon(8);
        break;
      case "tommygun":
        SetWeapon(9);
        break;
      case "fg42":
        SetWeapon(10);
        break;
      case "springfield":
        SetWeapon(11);
        break;
      case "flamer":
        SetWeapon(12);
        break;
      case "mg42":
        SetWeapon(13);
        break;
      case "bar":
        SetWeapon(14);
        break;
      case "panzershreck":
        SetWeapon(15);
        break;
      case "stg44":
        SetWeapon(16);
        break;
      case "sten":
        SetWeapon(17);
        break;
      default:
        Debug.LogError("Weapon name <" + weaponName + "> not in switch case present.");
        break;
    }

    // Must follow SetWeapon, which reads primarySelected to pick its key; after the first call
    // only primarySelected is true, and after the second both are.
    secondarySelected = primarySelected;
    primarySelected = true;

    // Turning idlePlayer off before setting it to secondarySelected makes it re-enable after the
    // second choice, running its enable logic again.
    idlePlayer.SetActive(false);
    selectionStuff.SetActive(secondarySelected);
    idlePlayer.SetActive(secondarySelected);

    GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetShoutMale());
    GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetKeyStroke(), 2f);
  }

  private void SetWeapon(int weaponIndex) //put primary and secondary weapon in playerprefs.
  {
    // While no primary is chosen the key is PRIMARY_WEAPON, after that SECONDARY_WEAPON; clicking
    // kar98 then colt stores 4 and then 1.
    PlayerPrefs.SetInt(primarySelected ? "SECONDARY_WEAPON" : "PRIMARY_WEAPON", weaponIndex);
  }

    void ResetSecondaryOld()
    {
        // Skips the reset when the secondary slot holds the primary, so the chosen primary keeps
        // its state.
        if (gunSecondary != null && gunSecondary != gunPrimary)
        {
            ResetGun(gunSecondary);
            gunSecondary = null;
        }
    }

    void ResetPrimaryOld()
    {
        if (gunPrimary != null)
        {
            ResetGun(gunPrimary);
            gunPrimary = null;
        }
    }

  private void ResetGun(GameObject _gun) 
  {
    // Idle look: 1.11 scale and grey 0.4, with the linked object hidden and its properties
    // restored through LinkToGameObject.
    _gun.transform.localScale = new Vector3(1.11f, 1.11f, 1.11f);
    _gun.GetComponent<LinkToGameObject>().linkedObject.SetActive(false);
    _gun.GetComponent<LinkToGameObject>().RestoreProperties();

    MeshRenderer[] r = _gun.GetComponentsInChildren<MeshRenderer>();
    for (int i = 0; i < r.Length; i++)
    {
      r[i].material.color = new Color(0.4f, 0.4f, 0.4f);
    }
  }
}
