/*
 * Drives the in-game HUD from the static mode flags and team ids in GameManagerScript. Start picks
 * the HUD panels for the normal, ambush or zombie mode and shows them after a delay. Commander
 * mode exits Start early, and Update and the pause code skip most HUD handling in that mode. Other
 * scripts call the public methods to update scores, flag capture, zombie waves, death, respawn and
 * game over. Timed show and hide steps run as MEC coroutines measured in scaled time. Update
 * handles the map key and the pause key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using MEC;

public class GUIManager : MonoBehaviour
{
    public GameObject gameStartTransition;
    public GameObject circleFullTransition;
    public GameObject gameOverTransition;
    public GameObject playerSpawnTransition;
    public TextMeshProUGUI gameOverText;
    public TextMeshProUGUI[] alliedTeamNames;
    public TextMeshProUGUI[] hostileTeamNames;
    public GameObject playerStates;
    public GameObject gameStates;
    public GameObject weaponSelection;
    public GameObject weaponHolder;
    public TextMeshProUGUI[] healthText;
    public TextMeshProUGUI[] clipAmmoText;
    public TextMeshProUGUI[] maxAmmoText;
    public TextMeshProUGUI[] grenadeText;
    public Image healthColorImage;
    public Image healthColorImage2;
    public GameObject AIM;//the aiming element (circle or axes cross)

    public TextMeshProUGUI[] pointsIndicator;
    public Image[] pointsBar;

    //minimap
    public GameObject miniMapCamera;
    public GameObject[] maps;
    /// <summary>
    /// Ranges from 0 to maps.Length. The value maps.Length means no map overlay is shown.
    /// </summary>
    private int mapIndex;
    /// <summary>
    /// Base orthographic size of the minimap camera, captured once in Start and scaled when the map
    /// key is pressed.
    /// </summary>
    private float mapSize;
    public GameObject miniMapMarkerObject;

    //pausemenu
    public GameObject pauseMenu;
    bool _isPaused;

    //materials
    public Material[] mats;
    public Material[] matsWeapon;
    public GameObject respawnMessage;
    /// <summary>
    /// Set by PlayCircleTransition and destroyed once the player presses a key to respawn.
    /// </summary>
    private GameObject _deadPlayerBody;
    /// <summary>
    /// Index 0 is shown on defeat and index 1 on victory.
    /// </summary>
    public GameObject[] gameOverStuff;

    //zombie mode
    public GameObject zombieGameStartTransition;
    public GameObject zombieGameStates;
    public TextMeshProUGUI zombieKillCount;
    public TextMeshProUGUI zombieWave;
    public TextMeshProUGUI[] wavePassedTexts;


    //ambush
    public GameObject ambushGameStates;
    public TextMeshProUGUI[] ambushIndicators;
    public Image[] ambushPointBars;
    public TextMeshProUGUI[] ambushTexts;
    public GameObject captureFlag;
    public Image captureFlagFill;
    public GameObject[] zombieBoxes;


    // Use this for initialization
    void Start()
    {
        //no hud usage in commandergame VR
        if (GameManagerScript.IsCommanderMode) return;
        mapIndex = 0;
        playerStates.SetActive(false);
        // Replaces the prefab reference with an instance parented to this object and turns it to
        // look straight down.
        miniMapCamera = Instantiate(miniMapCamera, transform, false);
        miniMapCamera.transform.eulerAngles = new Vector3(90, 0, 0);
        mapSize = miniMapCamera.GetComponent<Camera>().orthographicSize;
        gameStates.SetActive(false);

        if (!GameManagerScript.IsZombieMode)
        {
            if (GameManagerScript.IsAmbush)
            {
                // Reassigning gameStates makes the later delayed enable and the pause toggles act
                // on the ambush panel.
                gameStates = ambushGameStates;
                if (GameManagerScript.IsDefending)
                {
                    SetAmbushAsDefending();
                }
            }
            PlayGameStartTransition();
            // Both panels appear 2.85 seconds of scaled time after the start transition begins.
            Timing.RunCoroutine(WaitAndEnable(weaponSelection, 2.85f));
            Timing.RunCoroutine(WaitAndEnable(gameStates, 2.85f));
            int alliedTeamId = GameManagerScript.AlliedTeamId;
            MeshRenderer[] meshRenderers =
                weaponHolder.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer renderer in meshRenderers)
                renderer.material = matsWeapon[alliedTeamId];
            SkinnedMeshRenderer[] skinnedRenderers =
                weaponHolder.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            foreach (SkinnedMeshRenderer renderer in skinnedRenderers)
                renderer.material = mats[alliedTeamId];
        }
        else
        {
            // Counters are reset through the GUIManager that GameManagerScript registered in its
            // Awake.
            GameManagerScript.GetGUIManager().zombieKillCount.SetText("0");
            GameManagerScript.GetGUIManager().zombieWave.SetText("0");
            // Zombie mode has no weapon choice, so player stats are shown directly after the
            // delay.
            weaponSelection.SetActive(false);

            gameStates = zombieGameStates;
            Timing.RunCoroutine(WaitAndEnable(gameStates, 2.85f));
            Timing.RunCoroutine(WaitAndEnable(playerStates, 2.85f));
            PlayTransition(zombieGameStartTransition);
        }
    }


    public void PlayGameStartTransition()
    {
        int alliedTeamId = GameManagerScript.AlliedTeamId;
        int hostileTeamId = GameManagerScript.HostileTeamId;
        // Both slots get the team name, with the null name mapped to empty text. Only slot 1 is
        // recoloured with the team colour.
        alliedTeamNames[0].SetText(HelperFunctions.TeamIdToString(alliedTeamId) ?? "");
        alliedTeamNames[1].SetText(HelperFunctions.TeamIdToString(alliedTeamId) ?? "");
        hostileTeamNames[0].SetText(HelperFunctions.TeamIdToString(hostileTeamId) ?? "");
        hostileTeamNames[1].SetText(HelperFunctions.TeamIdToString(hostileTeamId) ?? "");
        alliedTeamNames[1].color = HelperFunctions.TeamIdToColor(alliedTeamId);
        hostileTeamNames[1].color = HelperFunctions.TeamIdToColor(hostileTeamId);
        PlayTransition(gameStartTransition);
    }

    public void PlayCircleTransition(GameObject body)
    {
        _deadPlayerBody = body;
        PlayTransition(circleFullTransition);
        // Starts the wait for a key press that ends the death screen and leads to respawn or game
        // over.
        Timing.RunCoroutine(ActivateAnyKeyRespawn());
    }

    public void PlaySpawnTransition()
    {
        PlayTransition(playerSpawnTransition);
        Timing.RunCoroutine(WaitAndDisable(playerSpawnTransition));
    }

    IEnumerator<float> WaitAndDisable(GameObject g, float time = 3.1f)
    {
        yield return Timing.WaitForSeconds(time);
        // Unity's bool conversion skips objects destroyed during the wait.
        if (g) g.SetActive(false);
    }

    IEnumerator<float> ActivateAnyKeyRespawn()
    {
        // Scaled time, so this wait does not elapse while the game is paused.
        yield return Timing.WaitForSeconds(2f);
        respawnMessage.SetActive(true);

        // Polled each frame. When time is scaled to 0 by pause, WaitForSeconds above stalls but
        // this loop still runs frame by frame. The pause key opens the pause menu only.
        while (!Input.anyKeyDown || Input.GetButtonDown("Cancel"))
        {
            yield return Timing.WaitForOneFrame;
        }
        // Once a key is pressed, the prompt and the circle overlay are hidden before the
        // mode-specific follow-up.
        respawnMessage.SetActive(false);

        circleFullTransition.SetActive(false);
        if (!GameManagerScript.IsZombieMode)
        {
            if (_deadPlayerBody)
            {
                Destroy(_deadPlayerBody);
            }
            // Outside zombie mode, the body is removed and the weapon selection reopens for the
            // next spawn.
            ActivateWeaponSelection();
        }
        else
        {
            // In zombie mode a death ends the match instead of respawning.
            GameManagerScript.GetGameStateManager().GameOver(GameManagerScript.AlliedTeamId);
        }
    }


    public void PlayGameOverTransition(bool won)
    {
        if (!won)
        {
            // Only a defeat changes gameOverText and its red tint. A victory leaves the text as it
            // already is.
            gameOverStuff[0].SetActive(true);
            PlaySound(GameManagerScript.GetSoundDistributor().GetMaleCry(), 1.0f);
            if (!GameManagerScript.IsZombieMode)
            {
                gameOverText.SetText("Defeat!");
            }
            else
            {
                gameOverText.SetText("Game Over!");
            }
            gameOverText.color =
                new Color(241.0f / 255.0f, 69.0f / 255.0f, 72.0f / 255.0f, 255.0f);
        }
        else
        {
            gameOverStuff[1].SetActive(true);
            PlaySound(GameManagerScript.GetSoundDistributor().GetDeepLaugh(), 1.0f);
        }

        PlayTransition(gameOverTransition);
    }

    public void ShowZombieWave(int wave)
    {
        foreach (TextMeshProUGUI text in wavePassedTexts)
        {
            // Each text is shown with the wave number and hidden again after the 3.1 second
            // default of WaitAndDisable.
            text.gameObject.SetActive(true);
            text.SetText("# " + wave);
            Timing.RunCoroutine(WaitAndDisable(text.gameObject));
        }
        PlaySound(GameManagerScript.GetSoundDistributor().GetDeepLaugh(), 1.0f);
        PlaySound(GameManagerScript.GetSoundDistributor().GetKeyStroke());
    }

    IEnumerator<float> WaitAndEnable(GameObject gameObject, float time)
    {
        yield return Timing.WaitForSeconds(time);
        // Uses scaled time like the other waits, so a pause delays the enable.
        gameObject.SetActive(true);
    }


    void Update()
    {
        if (Input.GetButtonDown("Map") && !GameManagerScript.IsCommanderMode)
        {
            // The no-map state at maps.Length has no object to hide.
            if (maps.Length != mapIndex)
            {
                maps[mapIndex].SetActive(false);
            }
            // Cycles through maps.Length + 1 states. With 2 maps the index goes 0, 1, 2, 0, and
            // state 2 shows no map.
            mapIndex = (int)Mathf.Repeat((mapIndex + 1), maps.Length + 1);
            if (maps.Length != mapIndex)
            {
                maps[mapIndex].SetActive(true);
            }
            PlaySound(GameManagerScript.GetSoundDistributor().GetMapSound());
            // Zoom grows by half the base size per step: index 0 gives 1x, 1 gives 1.5x and 2
            // gives 2x.
            miniMapCamera.GetComponent<Camera>().orthographicSize = mapSize * (1f + mapIndex / 2.0f);
            // The return means a Cancel press in the same frame is ignored.
            return;
        }
        if (Input.GetButtonDown("Cancel"))
        {
            SwapPauseState();
        }

    }

    IEnumerator<float> WaitAndDeactivatePauseMenu()
    {
        // Resume has already set timeScale back to 1, so this scaled wait elapses. The pause menu
        // stays up for 0.3 seconds after resuming.
        yield return Timing.WaitForSeconds(0.3f);
        if (pauseMenu)
        {
            pauseMenu.SetActive(false);
            if (GameManagerScript.IsCommanderMode) yield break;
            // Restores the HUD to match the weapon selection. While it is open, only the weapon
            // holder shows; otherwise the player and game panels show.
            weaponHolder.SetActive(weaponSelection.activeInHierarchy);
            playerStates.SetActive(!weaponSelection.activeInHierarchy);
            gameStates.SetActive(!weaponSelection.activeInHierarchy);
        }
    }

    void MainMenu()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        // Time.timeScale is global and survives scene loads, so the 0 set by pausing is reset
        // before leaving.
        Time.timeScale = 1f;
        // Stores a QUIT_TO_MENU flag of 1 in PlayerPrefs before the scene change.
        PlayerPrefs.SetInt("QUIT_TO_MENU", 1);
        SceneManager.LoadScene("MatchOverScene");
    }
    
    void QuitGame()
    {
        Application.Quit();
    }

    void SwapPauseState()
    {
        PlayKeyStroke();
        PlaySound(GameManagerScript.GetSoundDistributor().GetWosh());
       
        // Each call flips the state, so the Cancel key both opens and closes the menu.
        _isPaused = !_isPaused;
        if (!GameManagerScript.IsCommanderMode)
        {
            // The cursor stays free while paused or while choosing a weapon, and is locked only
            // during play.
            bool cursorState = _isPaused || weaponSelection.gameObject.activeInHierarchy;
            Cursor.lockState = cursorState ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = cursorState;
            // A timeScale of 0 freezes every WaitForSeconds in this class until the game is
            // unpaused.
            Time.timeScale = _isPaused ? 0 : 1;
            if (!_isPaused)
            {
                Timing.RunCoroutine(WaitAndDeactivatePauseMenu());
            }
            else
            {
                // Hiding the HUD panels here is undone by WaitAndDeactivatePauseMenu on resume.
                playerStates.SetActive(false);
                weaponHolder.SetActive(false);
                gameStates.SetActive(false);
                pauseMenu.SetActive(true);
            }
        }
        else
        {
            // Commander mode only shows or hides the menu; the cursor, time scale and HUD panels
            // are left alone.
            if (!_isPaused)
            {
                Timing.RunCoroutine(WaitAndDeactivatePauseMenu());
            }
            else
            {
                pauseMenu.SetActive(true);
            }
        }
        // The animator trigger fires on every toggle, both when opening and when closing.
        pauseMenu.GetComponent<Animator>().SetTrigger("Pause");
    }

    void ResumeGame()
    {
        // Toggles the pause state, so it resumes only when the game is currently paused.
        SwapPauseState();
    }


    public void PlayAudioClick()
    {
        PlaySound(GameManagerScript.GetSoundDistributor().GetSimpleClick(), 1.25f);
    }

    public void PlayKeyStroke()
    {
        PlaySound(GameManagerScript.GetSoundDistributor().GetKeyStroke(), 3.85f);
    }

    void PlaySound(AudioClip clip, float volume = 1.0f)
    {
        AudioSource source = GetComponent<AudioSource>();
        // Randomizes the shared source's pitch by up to 10% either way on every call.
        // PlayTransition reuses whatever pitch was set last.
        source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        source.PlayOneShot(clip, volume);
    }

    void PlayTransition(GameObject trans)
    {
        GetComponent<AudioSource>().PlayOneShot(GameManagerScript.GetSoundDistributor().GetKeyStroke());
        trans.SetActive(true);
    }

    /// <summary>
    /// Flips the color of indicators and text for ambush mode
    /// </summary>
    public void SetAmbushAsDefending()//flip
    {//use it for defending mode the player must defend the camps
        Color enemyColor = ambushIndicators[1].color;
        Color alliedColor = ambushIndicators[0].color;
        ambushIndicators[0].color = enemyColor;
        ambushIndicators[1].color = alliedColor;
        ambushPointBars[0].color = enemyColor;
        ambushPointBars[1].color = alliedColor;
        ambushTexts[0].SetText("Defend!");
        ambushTexts[1].SetText("Defend!");
        ambushTexts[2].SetText("Protect all the flags!");
        ambushTexts[3].SetText("Protect all the flags!");
    }

    public void SetStartingPoints(int startingPoints, int startingFlags)
    {

        // In normal mode both team slots start with the same points and full bars.
        if (!GameManagerScript.IsAmbush)
        {//normal mode
            for (int i = 0; i < 2; i++)
            {
                TextMeshProUGUI ind = pointsIndicator[i];
                Image bar = pointsBar[i];
                ind.SetText(startingPoints.ToString());
                bar.fillAmount = 1;
            }
            return;
        }
        //"ambush" mode
        ambushIndicators[0].SetText(startingFlags.ToString());
        ambushIndicators[1].SetText(startingPoints.ToString());
        ambushPointBars[0].fillAmount = 1;
        ambushPointBars[1].fillAmount = 1;

    }




    public void UpdateTeamPoints(int points, float fillAmount, int team)
    {
        // Slot 0 always belongs to the player's team, whatever its team id.
        int id = HelperFunctions.IsPlayerTeam(team) ? 0 : 1;

        TextMeshProUGUI ind = pointsIndicator[id];
        Image bar = pointsBar[id];


        ind.SetText(points.ToString());
        bar.fillAmount = fillAmount;


        // Plays the Animation component on the indicator with each score change.
        ind.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Updates the flag indicator (flag true) or the points indicator (flag false) in ambush mode
    /// </summary>
    public void UpdateAmbushPoints(int points, float fillAmount, bool flag)
    {
        // A true flag selects slot 0, the flag counter. Otherwise slot 1, the points counter, is
        // updated.
        int team = flag ? 0 : 1;
        ambushIndicators[team].SetText(points.ToString());
        ambushPointBars[team].fillAmount = fillAmount;


        ambushIndicators[team].GetComponent<Animation>().Play();
    }



    public void ActivateWeaponSelection()
    {
        weaponSelection.SetActive(true);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }


    public void DisplayFlagCapture(float fillAmount, bool playerEntered)
    {
        // Capture progress is shown only for the player's own presence in the zone; other calls
        // change nothing.
        if (!playerEntered) return;
        captureFlag.SetActive(true);
        captureFlagFill.fillAmount = fillAmount;

    }
    public void HideFlagCapture(bool playerEntered)
    {
        if (!playerEntered) return;
        captureFlag.SetActive(false);
    }

    public void ShowZombieAmmoResupply()
    {
        zombieBoxes[0].SetActive(true);
        // Index 0 is the ammo box and index 1 the player resupply. Each is hidden after 4 seconds
        // unless this GameObject goes away first.
        Timing.RunCoroutine(WaitAndDisable(zombieBoxes[0],4.0f).CancelWith(gameObject));
    }
    public void ShowZombiePlayerResupply()
    {
        zombieBoxes[1].SetActive(true);
        Timing.RunCoroutine(WaitAndDisable(zombieBoxes[1],4.0f).CancelWith(gameObject));
    }
}
