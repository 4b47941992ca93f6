/*
 * Runs the main menu. Awake hides the submenus, fills the resolution dropdown and applies the
 * stored PlayerPrefs to the screen, quality, audio and label state through SetPlayerSettings.
 * Start brings in the base panel and syncs Steam achievements and leaderboards. Menu buttons swap
 * panels through MoveOutGUI and MoveInGUI, which share currentActiveGUI, and fire one camera
 * animator trigger per panel. Many settings handlers write a PlayerPrefs key and then rerun
 * SetPlayerSettings, so engine state and labels are rebuilt from storage. Game-mode buttons store
 * GameMode, SCENE_INDEX and related keys, which the loaded scenes can read, before loading a
 * scene.
 */
using System;
using System.Collections.Generic;
using LapinerTools.Steam.UI;
using MEC;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuScript : MonoBehaviour
{
	SoundDistributor soundDistributor;

	/// <summary>
	/// Panel roots under the canvas. Each submenu button activates one of them and animates it in,
	/// and Escape deactivates every canvas child except mainMenuBasic.
	/// </summary>
	public GameObject canvasObj,
	                  mainMenuBasic,
	                  mainMenuCredits,
	                  mainMenuSettings,
	                  mainMenuPlay,
	                  mainMenuSkirmish,
	                  mainMenuZombie,
	                  mainMenuChooseTeam,
		              mainMenuAmbush,
					  mainMenuRanking,
					  mainMenuCommand,
					  chooseTeamShowcase,
					  showcase,
		              showcaseObjects;

	public Animator camAnimator;

	AudioSource _audioSource;
	/// <summary>
	/// The panel now on screen. MoveOutGUI animates it away and MoveInGUI replaces it, so callers
	/// must run MoveOutGUI first or the wrong panel slides out.
	/// </summary>
	GameObject currentActiveGUI;
	public TextMeshProUGUI vsync, language, quality, camEffects, numberOfAis, mouseSensitivity, volumeValue, fullScreenIndicator, 
						resolutionIndicator, comicIndicator;
	public Slider aiSlider, volumeSlider, musicVolumeSlider, mouseSensitivitySlider, mouseSmoothingSlider;
	public TextMeshProUGUI aiCountIndicator, mouseSensitivityIndicator, mouseSmoothnessIndicator, volumeIndicator, musicVolumeIndicator;
	/// <summary>
	/// AiCountChanged indexes this array directly from 0 to 3, so it needs at least four entries.
	/// </summary>
	public GameObject[] warnings;
	public GameObject holder, mapSpriteHolder;

	public TMP_Dropdown resolutionDropdown;

	public Slider zombieCountSlider;
	public TextMeshProUGUI zombieCountIndicator;
	public TextMeshProUGUI[] difficultyIndicators;

	public TextMeshProUGUI spawnZombieTeamIndicator;

	/// <summary>
	/// Submenus start hidden so that only the base panel, which Start activates, shows after load.
	/// </summary>
	void Awake()
	{
		soundDistributor = GetComponent<SoundDistributor>();

		mainMenuCredits.SetActive(false);
		mainMenuSkirmish.SetActive(false);
		mainMenuSettings.SetActive(false);
		chooseTeamShowcase.SetActive(false);
		mainMenuChooseTeam.SetActive(false);
        showcase.SetActive(false);
        showcaseObjects.SetActive(false);

		_audioSource = GetComponent<AudioSource>();

		resolutionDropdown.ClearOptions();
		List<string> options = new List<string>();

		var resolutions = Screen.resolutions;

		// Each resolution adds one "W x H (Rhz)" entry. When several refresh rates share the
		// current width and height, the dropdown ends on the last matching index.
		for(var i = 0; i < resolutions.Length; i++)
        {
			var resolution = resolutions[i];
			options.Add(resolution.width + " x " + resolution.height + " (" + resolution.refreshRate + "hz)");
			if(resolution.width == Screen.currentResolution.width && resolution.height == Screen.currentResolution.height)
            {
				resolutionDropdown.value = i;
				resolutionDropdown.RefreshShownValue();
			}
        }
		// A blank entry is appended after the real resolutions. SetResolution clamps its index, so
		// choosing this entry falls back to the last real resolution.
		options.Add("       ");
		resolutionDropdown.AddOptions(options);

		zombieCountSlider.value = PlayerPrefs.GetInt ("ZOMBIE_COUNT", 45);
		zombieCountIndicator.SetText (zombieCountSlider.value.ToString ());

        SetPlayerSettings();

		// mapNumber is incremented before the comparison. With AMBUSH_MAP_INDEX 3, maps one to
		// three are shown and the rest hidden, and the default of 1 shows only the first map.
		int mapNumber = 0;
		int ambushMapIndex = PlayerPrefs.GetInt ("AMBUSH_MAP_INDEX", 1);
		foreach(GameObject g in ambushMap)
        {
			g.SetActive(++mapNumber <= ambushMapIndex);
        }
	}

	void Start()
	{
		camAnimator.enabled = true;

		// The base panel and holder both appear after 0.85 seconds. Passing force true makes
		// WaitAndActivate activate them whatever their current state.
		float animTime = 0.85f;
		Timing.RunCoroutine(WaitAndActivate(animTime, mainMenuBasic, true));
		Timing.RunCoroutine (WaitAndActivate (animTime, holder, true));
		currentActiveGUI = mainMenuBasic;

		// Both Steam calls return early when Steam isn't initialized, so the menu still opens
		// without it.
		CheckAchievements ();
		UploadToLeaderboard ();
	}

	void Update()
	{
		// Escape hides the maps and every canvas child except the base panel, then runs the normal
		// return to the main panel.
		if (Input.GetKeyDown (KeyCode.Escape))
        {
			PlayKeyStroke ();
			DisableMaps();
			foreach (Transform child in canvasObj.transform)
				child.gameObject.SetActive (child.gameObject == mainMenuBasic);
			BackToMain ();
        }
	}

	private void UploadToLeaderboard()
    {
		if (!SteamManager.Initialized)
			return;

		int victories = PlayerPrefs.GetInt("p_W", 0);
		int zombieKills = PlayerPrefs.GetInt("p_ZK", 0);
		int playerKills = PlayerPrefs.GetInt("p_EK", 0);
		int highScore = PlayerPrefs.GetInt("ZHighS", 0);
		// Rounds the best zombie score down to a multiple of 50 and counts the steps, e.g. 237
		// gives (237 - 37) / 50 = 4.
		int relativeHighScore = (highScore - highScore % 50) / 50;

		// Zero values are skipped, so a player with no record uploads nothing to that board.
		if (victories > 0)
			SteamLeaderboardsUI.UploadScore("Battle Victories", victories);
		if (zombieKills > 0)
			SteamLeaderboardsUI.UploadScore("Total Zombie Kills", zombieKills);
		if (playerKills > 0)
			SteamLeaderboardsUI.UploadScore("Total Team-Kills", playerKills);
		if (relativeHighScore > 0)
			SteamLeaderboardsUI.UploadScore("Zombie Wave", relativeHighScore);
	}

    /// <summary>
    /// State for the parameterless ShowLeaderBoard. Each overload changes one field and refreshes,
    /// so the chosen board and the global or around-user choice persist independently.
    /// </summary>
    private bool showGlobalScores = true;
    private string currentLeaderBoard = "Total Team-Kills";

	public SteamLeaderboardsUI leaderBoard;

	public void ShowLeaderBoard(string name)
    {
        currentLeaderBoard = name;
		ShowLeaderBoard ();
    }

    public void ShowLeaderBoard(bool global)
    {
        showGlobalScores = global;
		ShowLeaderBoard ();
    }

    public void ShowLeaderBoard()
    {
		if (!SteamManager.Initialized)
			return;
		
        if (showGlobalScores)
        {
            leaderBoard.DownloadScores(currentLeaderBoard);
        }
        else
        {
            // The around-user view asks for entries near the player's rank, with a range of 10.
            leaderBoard.DownloadScoresAroundUser(currentLeaderBoard, 10);
        }
	}

	public void PlayCommanderMode(int size)
    {
		PlayerPrefs.SetInt("COMMANDER_MODE_SIZE", size);
		SceneManager.LoadSceneAsync("CommanderMap");
    }

	void PerformanceTester()
    {
		// GameMode codes written in this class: 0 skirmish, 1 zombies and tutorial, 2 ambush, 3
		// performance tester, 4 command.
		PlayerPrefs.SetInt("GameMode", 3);
		SceneManager.LoadSceneAsync("PerformanceTester");
    }

	void PlayCommandMode()
    {
		PlayerPrefs.SetInt("GameMode", 4);

		MoveOutGUI();
		mainMenuCommand.SetActive(true);
		MoveInGUI(mainMenuCommand);
		camAnimator.SetTrigger("Command");
    }

	void LoadLevel()
	{
		SceneManager.LoadSceneAsync("LoadingMenu");
	}

	public void SetLevelId(int i)
	{
		PlayerPrefs.SetInt ("SCENE_INDEX", i);
	}

	public void SetPlayerTeamID(int i)
	{
		PlayerPrefs.SetInt("TEAM_ID", i);

        // Integer Random.Range excludes its upper bound, so enemy ids are 0 to 4. The loop redraws
        // until the id differs from the player's team, and for a team id outside 0 to 4 one draw
        // is enough.
        int enemyId = i;
		while (enemyId == i)
			enemyId = UnityEngine.Random.Range(0, 5);
        PlayerPrefs.SetInt("ENEMY_ID", enemyId);
	}

	/// <summary>
	/// Pairs with ScaleDowSoldier, which sets the slightly smaller resting scale back.
	/// </summary>
	public void ScaleUpSoldier(Transform t)
	{
		t.localScale = new Vector3(0.31f, 0.31f, 0.31f);
	}

	public void ScaleDowSoldier(Transform t)
	{
        t.localScale = new Vector3(0.2892169f, 0.2892169f, 0.2892169f);
    }

	/// <summary>
	/// Rereads the stored settings and applies them to the engine and to every indicator. Setters
	/// call it after writing a key so labels, sliders and behaviour match storage.
	/// </summary>
	void SetPlayerSettings()
    {
		//Screen Settings
		int settingIndex;
		Resolution currentResolution = Screen.currentResolution;
		// With no stored index the last listed resolution is used. A stored index beyond the
		// current list is clamped to the last entry before indexing.
		int resIndex = PlayerPrefs.GetInt("Resolution_Index", Screen.resolutions.Length - 1);
		resIndex = Mathf.Min(resIndex, Screen.resolutions.Length - 1);
		bool isFullscreen = PlayerPrefs.GetInt ("FULL_SCREEN", 1) == 1;
		Screen.SetResolution (Screen.resolutions[resIndex].width, Screen.resolutions[resIndex].height, isFullscreen);
		// The label shows the refresh rate of the current desktop resolution, not that of the
		// chosen entry.
		resolutionIndicator.SetText (Screen.resolutions[resIndex].width + " x " + Screen.resolutions[resIndex].height + " (" + currentResolution.refreshRate + "hz)");

		QualitySettings.vSyncCount = PlayerPrefs.GetInt("VSYNC", 1);

		// Default quality is 5. Values 0 to 5 map to labels, and any other value leaves the label
		// unchanged; the 0/1 toggles below behave the same for values outside 0 and 1.
		settingIndex = PlayerPrefs.GetInt("QUALITY", 5);
		QualitySettings.SetQualityLevel(settingIndex, true);

		switch(settingIndex)
        {
			case 0: quality.SetText("Ugly");
				break;
			case 1: quality.SetText("Low");
				break;
			case 2: quality.SetText("Normal");
				break;
			case 3: quality.SetText("Good");
				break;
			case 4: quality.SetText("Extreme");
				break;
			case 5: quality.SetText("God mode");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("LANGUAGE", 0);

		switch (settingIndex)
		{
			case 0:
				language.SetText("English");
				break;
			case 1:
				language.SetText("Japanese");
				break;
			case 2:
				language.SetText("Italiano");
				break;
			case 3:
				language.SetText("Français");
				break;
			case 4:
				language.SetText("Español");
				break;
			case 5:
				language.SetText("Deutsch");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("VSYNC", 1);
		switch(settingIndex)
        {
			case 0: vsync.SetText("Off");
				break;
			case 1: vsync.SetText("Activated");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("EFFECTS", 1);
		switch (settingIndex)
		{
			case 0:
				camEffects.SetText("Off");
				break;
			case 1:
				camEffects.SetText("Activated");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("FULL_SCREEN", 1);
		switch (settingIndex)
		{
			case 0:
				fullScreenIndicator.SetText("Off");
				break;
			case 1:
				fullScreenIndicator.SetText("Activated");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("COMIC", 1);
		switch (settingIndex)
		{
			case 0:
				comicIndicator.SetText("Off");
				break;
			case 1:
				comicIndicator.SetText("Activated");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("TERRAIN_DETAILS", 1);
		switch (settingIndex)
		{
			case 0:
				terrainDetailsIndicator.SetText("Off");
				break;
			case 1:
				terrainDetailsIndicator.SetText("Activated");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("CLOUDS", 1);
		switch (settingIndex)
		{
			case 0:
				cloudsIndicator.SetText("Off");
				break;
			case 1:
				cloudsIndicator.SetText("Activated");
				break;
		}

		settingIndex = PlayerPrefs.GetInt("BIRDS", 1);
		switch (settingIndex)
		{
			case 0:
				birdsIndicator.SetText("Off");
				break;
			case 1:
				birdsIndicator.SetText("Activated");
				break;
		}

		//AI Settings
		int aiCount = 2 * PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18);
		// The stored count is per team, so the labels show both teams: the default 18 shows 36.
		aiCountIndicator.SetText (aiCount.ToString());
		numberOfAis.SetText(aiCount.ToString());
		

		//Volume Settings
		float volume = PlayerPrefs.GetFloat("GAME_VOLUME", 1f);
		// Volume is stored as 0 to 1 but shown on a 0 to 100 scale, e.g. 0.7 shows 70% and sets
		// the slider to 70.
		float volumeRead = volume * 100f;
		volumeIndicator.SetText (volumeRead + "%");
		volumeValue.SetText (volumeRead + "%");
		AudioListener.volume = volume;
		volumeSlider.value = volumeRead;

		//Music Volume Settings
		int standardMusicVolume = 70;
        // Dividing by 100f gives a float default of 0.7. Integer division would yield 0.
        float musicVolume = PlayerPrefs.GetFloat("MUSIC_VOLUME", standardMusicVolume / 100f);
		MusicPlayer.changeMusicVolume(musicVolume);
		musicVolumeIndicator.SetText ((musicVolume * 100) + "%");
		musicVolumeSlider.value = musicVolume * 100;

		foreach(TextMeshProUGUI g in difficultyIndicators)
			g.SetText(HelperFunctions.GetZombieDifficulty ());

		string spawnTeamString =  PlayerPrefs.GetInt ("ZOMBIE_TEAM_SPAWN", 1) == 1 ? "Activated":"Off";
		spawnZombieTeamIndicator.SetText (spawnTeamString);

		//Mouse Settings
		int sensitivity = PlayerPrefs.GetInt("MOUSE_SENSITIVITY", 100);
		int smoothness = PlayerPrefs.GetInt("MOUSE_SMOOTHING", 100);
		mouseSensitivity.SetText(sensitivity.ToString());
		mouseSensitivityIndicator.SetText(sensitivity.ToString());
		mouseSmoothnessIndicator.SetText(smoothness.ToString());

        mouseSensitivitySlider.value = sensitivity;
        mouseSmoothingSlider.value = smoothness;

        int inverted = PlayerPrefs.GetInt("INVERT_MOUSE", 0);
        invertedOff.SetActive(inverted == 0);
        invertedOn.SetActive(inverted == 1);
    }

    public GameObject invertedOff, invertedOn;

    public void InvertMouse()
    {
        PlayAudioClick();
        // Adding one modulo two flips 0 to 1 and 1 to 0.
        int toggle = (PlayerPrefs.GetInt("INVERT_MOUSE", 0) + 1) % 2;
        PlayerPrefs.SetInt("INVERT_MOUSE", toggle);
        invertedOff.SetActive(toggle == 0);
        invertedOn.SetActive(toggle == 1);
    }

	//GRAPHICS
	public void SetLanguage(int languageIndex)
    {
		// Language and comic changes reload scene 0 instead of updating labels, so the whole menu
		// rebuilds with the new value.
		PlayerPrefs.SetInt ("LANGUAGE", languageIndex);
		SceneManager.LoadScene(0);
    }

	public void SetGraphicLevel(int level)
    {
		PlayerPrefs.SetInt ("QUALITY", level);
		SetPlayerSettings ();
    }

	public void SetVSyncLevel(int vSync)
    {
		PlayerPrefs.SetInt ("VSYNC", vSync);
		SetPlayerSettings ();
    }

	public void SetTerrainDetailsLevel(int on)
	{
		PlayerPrefs.SetInt("TERRAIN_DETAILS", on);
		SetPlayerSettings();
	}

	public void SetCloudsLevel(int on)
	{
		PlayerPrefs.SetInt("CLOUDS", on);
		SetPlayerSettings();
	}

	public void SetBirdsLevel(int on)
	{
		PlayerPrefs.SetInt("BIRDS", on);
		SetPlayerSettings();
	}

	public void SetComicLevel(int comic)
    {
		PlayerPrefs.SetInt ("COMIC", comic);
		SceneManager.LoadScene(0);
    }

	public void SetWindowMode(int fullscreen)
    {
		PlayerPrefs.SetInt ("FULL_SCREEN", fullscreen);
		// Fullscreen is applied here at once and again by Screen.SetResolution inside
		// SetPlayerSettings.
		Screen.fullScreen = fullscreen == 1;
		SetPlayerSettings ();
    }

	public void SetCameraEffects(int effects)
    {
		PlayerPrefs.SetInt ("EFFECTS", effects);
		SetPlayerSettings ();
    }

	public void PlayKeyStroke()
	{
		// The keystroke sound plays at volume scale 3.85, louder than the plain click.
		_audioSource.PlayOneShot(soundDistributor.GetKeyStroke(), 3.85f);
	}

	public void PlayAudioClick()
	{
		_audioSource.PlayOneShot(soundDistributor.GetSimpleClick());
	}

	#region Unlocks
	void Showcase()
    {
		MoveOutGUI();
		showcase.SetActive(true);
		showcaseObjects.SetActive(true);
		MoveInGUI(showcase);
		camAnimator.SetTrigger("Showcase");

		MoveShowcase();
    }

	int showcaseIndex = 0;

	/// <summary>
	/// Activates the child for the current index and aims one unit higher per index. It then
	/// advances the index modulo 6, so children 0 to 5 are used and at least six must exist.
	/// Killing the tagged coroutine first leaves one mover at a time.
	/// </summary>
	void MoveShowcase()
    {
        showcaseObjects.transform.GetChild(showcaseIndex).gameObject.SetActive(true);

        Vector3 targetPos = new Vector3(6.725281f, 0.09376526f + showcaseIndex, 0f);
		showcaseIndex = (showcaseIndex + 1) % 6;

		Timing.KillCoroutines("showcaseMoving");
		Timing.RunCoroutine(MoveShowcaseEnumerator(targetPos).CancelWith(gameObject), "showcaseMoving");
    }

	IEnumerator<float> MoveShowcaseEnumerator(Vector3 target)
    {
		// Moves at 4 units per second until it is within THRESHOLD of the target.
		while (Vector3.Distance (showcaseObjects.transform.position, target) > THRESHOLD)
        {
            showcaseObjects.transform.localPosition = Vector3.MoveTowards(showcaseObjects.transform.position, target, Time.deltaTime * 4.0f);
			yield return Timing.WaitForOneFrame;
        }

		yield break;
    }

	public void SetResolution(int resolutionIndex)
    {
		PlayKeyStroke();
		// Clamping stops the blank trailing dropdown entry from storing an index past the real
		// resolutions.
		resolutionIndex = Mathf.Min(resolutionIndex, Screen.resolutions.Length - 1);
		PlayerPrefs.SetInt("Resolution_Index", resolutionIndex);
		SetPlayerSettings();
    }

	/// <summary>
	/// Undoes what MoveShowcase changed: stops the move, hides the objects, restores the start
	/// position and resets the index to 0.
	/// </summary>
	void EndShowcase()
    {
		Timing.KillCoroutines("showcaseMoving");
		showcaseObjects.SetActive(false);
		showcaseObjects.transform.localPosition = new Vector3(6.725281f, 0.09376526f, 0f);
		showcaseIndex = 0;
	}
	#endregion

	void PlayClick()
	{
		MoveOutGUI();
		mainMenuPlay.SetActive(true);
		MoveInGUI(mainMenuPlay);
		camAnimator.SetTrigger("Play");
	}

	void PlayChooseTeam()
    {
		chooseTeamShowcase.SetActive(true);

		MoveOutGUI();
		mainMenuChooseTeam.SetActive(true);
		MoveInGUI(mainMenuChooseTeam);
		// Skirmish (GameMode 0) uses one camera trigger, and every other mode uses ChooseTeam2.
		if (PlayerPrefs.GetInt ("GameMode", 0) == 0)
			camAnimator.SetTrigger ("ChooseTeam");
		else
			camAnimator.SetTrigger("ChooseTeam2");
	}

	void PlaySkirmish()
	{
		DisableMaps();
		PlayerPrefs.SetInt ("GameMode", 0);

		// Skirmish and ambush place the map sprite holder at different offsets, each set on entry.
		mapSpriteHolder.transform.localPosition = new Vector3(0f, 0f, 0f);

		MoveOutGUI();
		mainMenuSkirmish.SetActive(true);
		MoveInGUI(mainMenuSkirmish);
		camAnimator.SetTrigger("Skirmish");
	}

	void PlayZombies()
	{
		MoveOutGUI ();
		mainMenuZombie.SetActive (true);
		MoveInGUI (mainMenuZombie);
		camAnimator.SetTrigger("Zombies");
	}

	void RankingClick()
    {
		MoveOutGUI();
		mainMenuRanking.SetActive(true);
		MoveInGUI(mainMenuRanking);
		camAnimator.SetTrigger("Ranking");

		// Opening the ranking panel downloads the current board right away.
		ShowLeaderBoard ();
    }

	void CreditsClick()
	{
		MoveOutGUI();
		mainMenuCredits.SetActive(true);
		MoveInGUI(mainMenuCredits);
		camAnimator.SetTrigger("Credits");
		
		if (SteamManager.Initialized)
			UnlockAchievement ("Credits");
	}

	void SettingsClick()
	{
		MoveOutGUI();
		mainMenuSettings.SetActive(true);
		MoveInGUI(mainMenuSettings);
		camAnimator.SetTrigger("Settings");
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	void MoveOutGUI()
	{
		currentActiveGUI.GetComponent<Animation>().Play("MoveGUIOut");
	}

	void MoveInGUI(GameObject g)
	{
		g.GetComponent<Animation>().Play("MoveGUIIn");
		currentActiveGUI = g;
	}

	void DisableMaps()
    {
		foreach(Transform t in mapHolder)
        {
			t.gameObject.SetActive(false);
        }
    }

	void BackToMain()
	{
		MoveOutGUI();
		mainMenuBasic.SetActive(true);
		MoveInGUI(mainMenuBasic);
		camAnimator.SetTrigger("Main");
	}

	IEnumerator<float> WaitAndActivate(float time, GameObject g, bool force = false)
	{
		yield return Timing.WaitForSeconds(time);
		// With force false this toggles the object's active state, and with force true it always
		// activates it.
		g.SetActive(!g.activeInHierarchy | force);
		yield break;
	}

	void VolumeChanged()
    {
		PlayAudioClick();
		// Converts the 0 to 100 slider back to the 0 to 1 range that SetPlayerSettings expects.
		float volume = volumeSlider.value;
        volume /= 100f;
		PlayerPrefs.SetFloat("GAME_VOLUME", volume);
		SetPlayerSettings();
    }

	void MusicVolumeChanged()
	{
		PlayAudioClick();
		float volume = musicVolumeSlider.value;
		volume /= 100f;
        PlayerPrefs.SetFloat("MUSIC_VOLUME", volume);
		SetPlayerSettings();
	}

	void SmoothingCountChanged()
    {
        // Smoothing and sensitivity update their labels directly instead of going through
        // SetPlayerSettings.
        int count = (int)mouseSmoothingSlider.value;
        PlayerPrefs.SetInt("MOUSE_SMOOTHING", count);
        mouseSmoothnessIndicator.SetText(count.ToString());
        PlayAudioClick();
    }

    void SensitivityCountChanged()
    {
        int count = (int)mouseSensitivitySlider.value;
        PlayerPrefs.SetInt("MOUSE_SENSITIVITY", count);
        mouseSensitivity.SetText(count.ToString());
        mouseSensitivityIndicator.SetText(count.ToString());
        PlayAudioClick();
    }

	void AiCountChanged()
    {
        int count = (int)aiSlider.value;
        // Rounds down to an even total so both teams get the same count, e.g. 37 becomes 36, which
        // stores 18 per team.
        count -= count % 2;

        aiSlider.value = count;

        PlayerPrefs.SetInt("AI_COUNT_PER_TEAM", count / 2);
        aiCountIndicator.SetText(count.ToString());
		numberOfAis.SetText(count.ToString());
        PlayAudioClick();

        //Warnings
        foreach (GameObject g in warnings)
            g.SetActive(false);

        // All warnings are hidden, then at most one is shown: 16 or fewer uses 0, 50 to 64 uses 1,
        // 65 to 99 uses 2 and exactly 100 uses 3. Counts from 17 to 49 show none.
        if (count <= 16)
            warnings[0].SetActive(true);
        else if (count >= 50 && count <= 64)
            warnings[1].SetActive(true);
        else if (count > 64 && count < 100)
            warnings[2].SetActive(true);
        else if (count == 100)
            warnings[3].SetActive(true);
    }

	void LoadTutorial()
    {
		PlayerPrefs.SetInt("GameMode", 1);
        // The tutorial uses mapCount + 1, one past the range LoadZombieMap draws from (1 to
        // mapCount).
        PlayerPrefs.SetInt("SCENE_INDEX", HelperFunctions.mapCount + 1);
		SceneManager.LoadScene("LoadingMenuZombies");
    }

	void LoadZombieMap()
    {
        PlayerPrefs.SetInt("GameMode", 1);
        PlayerPrefs.SetInt("SCENE_INDEX", UnityEngine.Random.Range(1, HelperFunctions.mapCount + 1));
		SceneManager.LoadScene("LoadingMenuZombies");
    }

	void ZombieCountChanged()
    {
		int count = (int)zombieCountSlider.value;
		zombieCountIndicator.SetText (count.ToString ());
		PlayerPrefs.SetInt ("ZOMBIE_COUNT", count);
		SetPlayerSettings();
    }

	void ChangeZombieTeam()
    {
        // Flips the stored 0/1 flag, then SetPlayerSettings refreshes the label.
        int count = (PlayerPrefs.GetInt("ZOMBIE_TEAM_SPAWN", 1) + 1) % 2;
		PlayerPrefs.SetInt ("ZOMBIE_TEAM_SPAWN", count);
		SetPlayerSettings();
    }

	public TextMeshProUGUI terrainDetailsIndicator, cloudsIndicator, birdsIndicator;

	public Transform mapHolder;
	public GameObject[] ambushMap;
	void PlayAmbush()
    {
		PlayerPrefs.SetInt("GameMode", 2);
        // Picks a random Defending value from 0 to 2.
        PlayerPrefs.SetInt("Defending", UnityEngine.Random.Range(0, 3));

		mapSpriteHolder.transform.localPosition = new Vector3(1.053f, 0.384f, 0f);

		MoveOutGUI();
		mainMenuAmbush.SetActive(true);
		MoveInGUI(mainMenuAmbush);
		camAnimator.SetTrigger("Ambush");
    }

	void CheckAchievements()
    {
		if (!SteamManager.Initialized)
			return;

		int victories = PlayerPrefs.GetInt("p_W", 0);
		int zombieKills = PlayerPrefs.GetInt("p_ZK", 0);
		int playerKills = PlayerPrefs.GetInt("p_EK", 0);
		float kd = PlayerPrefs.GetFloat("p_K_D", 0);
        float kdc = PlayerPrefs.GetFloat("p_K_D_C", 0);

		// Thresholds grow with i squared: wins 10, 40, 90, 160; zombie kills 100, 400, 900, 1600;
		// team kills 500, 2000, 4500, 8000.
		for(int i = 1; i < 5; i++)
        {
			if (victories >= 10 * i * i)
				UnlockAchievement("Wins_" + i);
        }

		for (int i = 1; i < 5; i++)
        {
			if (zombieKills >= 100 * i * i)
				UnlockAchievement("Zombies_" + i);
        }

		for(int i = 1; i < 5; i++)
        {
			if (playerKills >= 500 * i * i)
				UnlockAchievement("Kills_" + i);
        }


		for (int i = 1; i < 5; i++)
		{
			// Ratio thresholds step by 0.5: 1.5, 2, 2.5 and 3.
			if (kd >= 1 + i * 0.5f)
				UnlockAchievement("KD_" + i);
		}


		for (int i = 1; i < 5; i++)
		{
			if (kdc >= 1 + i * 0.5f)
				UnlockAchievement("KD_Command_" + i);
		}

		// An ambush progress index above 16 unlocks the finish achievement.
		if(PlayerPrefs.GetInt("AMBUSH_MAP_INDEX", 1) > 16)
        {
			UnlockAchievement("GAME_FINISHED");
        }
    }

	void ResetSettings()
	{
		int victories = PlayerPrefs.GetInt("p_W", 0);
		int zombieKills = PlayerPrefs.GetInt("p_ZK", 0);
		int playerKills = PlayerPrefs.GetInt("p_EK", 0);
		float kd = PlayerPrefs.GetFloat("p_K_D", 0);
        float kdc = PlayerPrefs.GetFloat("p_K_D_C", 0);

		int ambushMapIndex = PlayerPrefs.GetInt("AMBUSH_MAP_INDEX", 1);

        // DeleteAll wipes every key, so the stats and ambush progress are read first and written
        // back. Every other setting falls to its default on the next read.
        PlayerPrefs.DeleteAll ();

		PlayerPrefs.SetInt("p_W", victories);
		PlayerPrefs.SetInt("p_ZK", zombieKills);
		PlayerPrefs.SetInt("p_EK", playerKills);
		PlayerPrefs.SetFloat("p_K_D", kd);
		PlayerPrefs.SetFloat("p_K_D_C", kdc);
		PlayerPrefs.SetInt("AMBUSH_MAP_INDEX", ambushMapIndex);
	}

	void UnlockAchievement(string name)
    {
		// Each unlock is followed by StoreStats, which submits the change to Steam.
		SteamUserStats.SetAchievement (name);
		SteamUserStats.StoreStats ();
    }

	/// <summary>
	/// Distance at which the showcase move counts as arrived.
	/// </summary>
	const float THRESHOLD = 0.001f;
}
