/*
 * Drives the main menu and the scenes around it through HostTest. It covers screen transitions and
 * their camera triggers, settings written to PlayerPrefs, the AI count slider, the reset, scene
 * loading, the match-over screen, Steam achievements and leaderboards, and the music player.
 * ToMenu passes the opening scene with a key press, and most checks read labels, animation states
 * or stored prefs after MenuManager messages are sent.
 */
using System.Linq;
using LapinerTools.Steam.UI;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : HostTest
{
    private void ToMenu(params (string key, object value)[] prefs)
    {
        Start(prefs);
        Run("press Space", "wait 3");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// True while the named clip plays on the object's Animation.
    /// </summary>
    private static bool Playing(string path, string clip) => Obj(path).GetComponent<Animation>().IsPlaying(clip);
    /// <summary>
    /// Inside this class, Camera means this menu camera Animator, not UnityEngine.Camera.
    /// </summary>
    private static Animator Camera => Obj("MenuCamera").GetComponent<Animator>();

    [Fact]
    public void ScreensMoveOutAndInWithTheirCameraTriggerAndEscapeGoesBack()
    {
        ToMenu();
        Assert.True(Obj("Canvas/Main").activeInHierarchy);
        Assert.True(Obj("Holder").activeInHierarchy);
        Run("send MenuManager PlayClick");
        // Each screen change moves the old panel out, moves the new one in, and sets the camera
        // trigger named after the new screen.
        Assert.True(Playing("Canvas/Main", "MoveGUIOut") && Playing("Canvas/Play", "MoveGUIIn"));
        Assert.True(Camera.IsTriggerSet("Play"));
        Run("send MenuManager PlayChooseTeam");
        Assert.True(Camera.IsTriggerSet("ChooseTeam") && Playing("Canvas/Play", "MoveGUIOut"));
        Run("send MenuManager Showcase", "wait 1", "send MenuManager MoveShowcase", "wait 1");
        // The showcase is raised to a height of 1.09.
        Assert.Equal(1.09f, Obj("ShowcaseObjects").transform.position.y, 2);
        Assert.True(Obj("ShowcaseObjects/Slot1").activeSelf);
        Run("press Escape");
        // GetComponentsInChildren skips inactive objects, so this checks that Main is the only
        // active panel after Escape.
        Assert.Equal(new[] {"Main"}, Obj("Canvas").GetComponentsInChildren<Transform>().Where(t => t.parent == Obj("Canvas").transform).Select(t => t.name));
        Assert.True(Camera.IsTriggerSet("Main") && Playing("Canvas/Main", "MoveGUIIn"));
    }

    [Fact]
    public void SettingsChangeLabelsStoredValuesAndTakeEffect()
    {
        ToMenu();
        // The default caption of the resolution dropdown.
        Assert.Equal("1920 x 1080 (60hz)", Text("Canvas/Settings/ResolutionDropdown/Caption"));
        Run("send MenuManager SetGraphicLevel 2", "send MenuManager SetWindowMode 0", "send MenuManager SetResolution 9",
            "slider Canvas/Settings/VolumeSlider 40", "send MenuManager VolumeChanged",
            "slider Canvas/Settings/MusicVolumeSlider 50", "send MenuManager MusicVolumeChanged",
            "slider Canvas/Settings/MouseSensitivitySlider 150", "send MenuManager SensitivityCountChanged",
            "send MenuManager InvertMouse", "send MenuManager ChangeZombieTeam");
        Assert.Equal("Normal", Text("Canvas/Settings/Quality"));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal("Off", Text("Canvas/Settings/FullScreen"));
        Assert.False(UnityEngine.Screen.fullScreen);
        // The resolution sent is 9, but the stored index is 2.
        Assert.Equal(2, PlayerPrefs.GetInt("Resolution_Index"));
        Assert.Equal("40%", Text("Canvas/Settings/VolumeIndicator"));
        // A volume slider at 40 shows 40% and sets the listener volume to 0.4. Music at 50 gives a
        // source volume of 0.5.
        Assert.Equal(0.4f, AudioListener.volume, 3);
        Assert.Equal(0.5f, Obj("MusicPlayer").GetComponents<AudioSource>().Max(a => a.volume), 3);
        Assert.Equal("150", Text("Canvas/Settings/MouseSensitivity"));
        Assert.True(Obj("Canvas/Settings/InvertedOn").activeSelf);
        Assert.Equal("Off", Text("Canvas/Zombie/SpawnZombieTeam"));

        // Language 1 shows on the loading screen reached by the next key press, with its own font.
        Run("send MenuManager SetLanguage 1", "wait 0.1", "press Space", "frames 1");
        var loading = Obj("Canvas/LoadingStuff/LoadingText").GetComponent<TMPro.TMP_Text>();
        Assert.StartsWith("読み込み中", loading.text);
        Assert.Equal("JapaneseFont", loading.font.name);
    }

    [Theory]
    [InlineData(37, 36, -1)]
    [InlineData(16, 16, 0)]
    [InlineData(51, 50, 1)]
    [InlineData(99, 98, 2)]
    [InlineData(100, 100, 3)]
    public void AiCountIsEvenAndShowsOneWarningBand(int slider, int count, int warning)
    {
        ToMenu();
        Run("slider Canvas/Play/AiSlider " + slider, "send MenuManager AiCountChanged");
        // Odd slider values go down to the even number below. For example, 37 shows 36 and stores
        // 18 per team.
        Assert.Equal(count / 2, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM"));
        Assert.Equal(count.ToString(), Text("Canvas/Main/NumberOfAis"));
        // Only the warning for the expected band is active. Band -1, as for 36, means none.
        for (var i = 0; i < 4; i++) Assert.Equal(i == warning, Obj("Canvas/Play/Warning" + i).activeSelf);
    }

    [Fact]
    public void ResetKeepsStatsAndAmbushProgressAndTheMapsShownFollowIt()
    {
        ToMenu(("p_W", 3), ("p_ZK", 4), ("p_EK", 5), ("p_K_D", 1.5f), ("p_K_D_C", 2f), ("AMBUSH_MAP_INDEX", 3), ("QUALITY", 1));
        // Ambush index 3 shows three of the twenty map entries.
        Assert.Equal(3, Enumerable.Range(1, 20).Count(i => Obj("Canvas/Ambush/AmbushMap" + i).activeSelf));
        Run("send MenuManager ResetSettings");
        Assert.False(PlayerPrefs.HasKey("QUALITY"));
        // The reset deletes QUALITY but keeps every stat and the ambush index.
        Assert.Equal((3, 4, 5, 1.5f, 2f, 3), (PlayerPrefs.GetInt("p_W"), PlayerPrefs.GetInt("p_ZK"), PlayerPrefs.GetInt("p_EK"),
            PlayerPrefs.GetFloat("p_K_D"), PlayerPrefs.GetFloat("p_K_D_C"), PlayerPrefs.GetInt("AMBUSH_MAP_INDEX")));
    }

    [Fact]
    public void TeamAndMapChoiceLoadThroughTheLoadingMenus()
    {
        ToMenu();
        for (var i = 0; i < 20; i++)
        {
            Run("send MenuManager SetPlayerTeamID 2");
            // Twenty tries show that the enemy is never set to the player's own team.
            Assert.NotEqual(2, PlayerPrefs.GetInt("ENEMY_ID"));
        }

        Run("send MenuManager ScaleUpSoldier ChooseTeamShowcase/Soldier");
        Assert.Equal(0.31f, Obj("ChooseTeamShowcase/Soldier").transform.localScale.x);
        // Level 0 goes through LoadingMenu to the opening scene.
        Run("send MenuManager SetLevelId 0", "send MenuManager LoadLevel", "wait 0.3");
        Assert.Equal("LoadingMenu", SceneManager.GetActiveScene().name);
        Run("wait 0.3");
        Assert.Equal("OpeningScene", SceneManager.GetActiveScene().name);
        Run("press Space", "wait 2", "send MenuManager LoadZombieMap", "frames 1");
        Assert.Equal("LoadingMenuZombies", SceneManager.GetActiveScene().name);
        // The zombie map sets game mode 1 and a scene index between 1 and 20.
        Assert.Equal(1, PlayerPrefs.GetInt("GameMode"));
        Assert.InRange(PlayerPrefs.GetInt("SCENE_INDEX"), 1, 20);
        Run("scene MainMenu", "send MenuManager QuitGame", "frames 1");
        // The quit message must set Game.Quit.
        Assert.True(Game.Quit);
    }

    [Theory]
    [InlineData(0, 1, 0, 0, "WinStuff", null)]
    [InlineData(0, 0, 0, 0, "LoseStuff", null)]
    [InlineData(1, 0, 60, 40, "ZombieScores", 60)]
    [InlineData(1, 0, 30, 40, "ZombieScores", 40)]
    public void MatchOverShowsTheResultKeepsTheHighScoreAndGoesOnToTheBattleOnAnyKey(int mode, int won, int kills, int high, string panel, int? stored)
    {
        Start(("GameMode", mode), ("WON_LAST_BATTLE", won), ("ZKillS", kills), ("ZHighS", high), ("SCENE_INDEX", 3));
        Run("scene MatchOverScene", "trace on", "wait 0.5");
        // Exactly one result panel is active.
        foreach (var p in new[] {"WinStuff", "LoseStuff", "ZombieScores"}) Assert.Equal(p == panel, Obj("Canvas/Result/" + p).activeSelf);
        if (stored.HasValue)
        {
            Assert.Equal(stored, PlayerPrefs.GetInt("ZHighS"));
            // A new score of 60 is stored and its label left empty. A score of 30 keeps 40 and
            // shows it.
            Assert.Equal(kills == 60 ? "" : "High score: 40", Text("Canvas/Result/ZombieScores/HighScore"));
        }

        var music = Obj("MusicPlayer").GetComponents<AudioSource>()[0];
        Assert.True(music.isPlaying);
        Assert.Equal(won == 1 ? "Victory1" : "Defeat1", music.clip.name);
        Run("press Space", "wait 3");
        // Any key moves on to the battle map for SCENE_INDEX 3.
        Assert.Equal("Map3", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StoredStatsUnlockAchievementsAndUploadToBoards()
    {
        ToMenu(("p_W", 40), ("p_ZK", 100), ("p_EK", 499), ("p_K_D", 2f), ("p_K_D_C", 3f), ("AMBUSH_MAP_INDEX", 17), ("ZHighS", 137));
        // The unlocked achievements must match this set exactly, compared in ordinal order.
        Assert.Equal(new[] {"GAME_FINISHED", "KD_1", "KD_2", "KD_Command_1", "KD_Command_2", "KD_Command_3", "KD_Command_4", "Wins_1", "Wins_2", "Zombies_1"},
            SteamUserStats.Achievements.OrderBy(a => a, System.StringComparer.Ordinal));
        Assert.Equal(2, SteamLeaderboardsUI.Boards["Zombie Wave"]);
        // The team-kill board receives p_EK unchanged, which is 499.
        Assert.Equal(499, SteamLeaderboardsUI.Boards["Total Team-Kills"]);
        Run("send MenuManager ShowLeaderBoard Battle Victories", "send MenuManager RankingClick", "send MenuManager ShowLeaderBoard false",
            "send MenuManager CreditsClick");
        // Opening the credits unlocks an achievement of its own.
        Assert.Contains("Steam: achievement unlocked Credits", Log.ToString());
        Assert.StartsWith("1. ", Text("Canvas/Ranking/Leaderboard/Entry1"));
        // The player name label shows the operating system's user name.
        Assert.Equal(System.Environment.UserName, Text("Canvas/Main/PlayerName"));
    }

    [Fact]
    public void MusicPlaysAcrossScenesQuieterWhileLoadingAndCrossfadesAtTheEnd()
    {
        Start(("MUSIC_VOLUME", 0.8f), ("WON_LAST_BATTLE", 1));
        Run("press Space", "wait 2");
        var sources = Obj("MusicPlayer").GetComponents<AudioSource>();
        Assert.True(sources[0].isPlaying);
        Assert.Equal(0.8f, sources[0].volume, 3);
        Run("scene LoadingMenu");
        // While loading, the music drops to 0.52, which is 0.65 times the stored 0.8. It returns
        // to 0.8 in the menu.
        Assert.Equal(0.52f, sources[0].volume, 3);
        Run("scene MainMenu");
        Assert.Equal(0.8f, sources[0].volume, 3);
        Run("wait 130");
        // After 130 s, the second source plays a different clip.
        Assert.True(sources[1].isPlaying);
        Assert.NotEqual(sources[0].clip, sources[1].clip);
        // The playlist would switch tracks 20 s into the victory track: it waits for its end.
        Run("wait 60", "scene MatchOverScene", "wait 25");
        // 25 s into the match-over scene, the victory track still plays alone. Six seconds later,
        // the second source starts.
        Assert.Equal(("Victory1", true, false), (sources[0].clip.name, sources[0].isPlaying, sources[1].isPlaying));
        Run("wait 6");
        Assert.True(sources[1].isPlaying);
    }
}
