/*
 * Covers the opening scene: the first-run panel or the splash screen, the animated loading text on
 * the way to the main menu, LoadingMenu's choice of the next scene, and PlayerPrefs surviving a
 * restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OpeningTests : HostTest
{
    [Fact]
    public void FirstStartShowsChoicesAndAnyKeyLoadsTheMenuWithAnimatedTranslatedText()
    {
        Start(("LANGUAGE", 3));
        Assert.True(Obj("Canvas/FirstTimeStuff").activeInHierarchy);
        Assert.False(Obj("Canvas/SplashScreen").activeSelf);
        // The battle size is stored as given, here 30.
        Run("send OpeningScene SetBattleSize 30", "press Mouse0");
        Assert.Equal(30, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM"));
        var seen = new HashSet<string>();
        // Fifty frames capture several states of the animated loading text.
        for (var i = 0; i < 50; i++)
        {
            Game.Frames(1);
            seen.Add(Text("Canvas/LoadingStuff/LoadingText"));
        }

        // Language 3 must show the word both without and with a dot, among whatever other states
        // appear.
        Assert.Superset(new HashSet<string> {"Chargement", "Chargement."}, seen);
        Game.Wait(1);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ComicSettingShowsTheSplashInstead()
    {
        Start(("COMIC", 1));
        Assert.False(Obj("Canvas/FirstTimeStuff").activeSelf);
        Assert.True(Obj("Canvas/SplashScreen").activeInHierarchy);
        Run("wait 2");
        Assert.False(Obj("Canvas/LoadingStuff").activeSelf);
    }

    [Theory]
    [InlineData(0, 0, "OpeningScene")]
    [InlineData(-1, 0, "RandomSkirmish")]
    [InlineData(-1, 1, "MainMenu")]
    public void LoadingMenuLoadsTheChosenSceneOrTheMenuOnQuit(int sceneIndex, int quitToMenu, string expected)
    {
        Start(g =>
        {
            // Empty scene stubs at index -1 let the loader resolve these two names.
            SceneManager.Register("RandomSkirmish", -1, () => { });
            SceneManager.Register("MainMenu", -1, () => { });
        }, 1, ("SCENE_INDEX", sceneIndex));
        Run("frames 1");
        // QUIT_TO_MENU = 1 overrides SCENE_INDEX -1 and leads to MainMenu.
        PlayerPrefs.SetInt("QUIT_TO_MENU", quitToMenu);
        Run("scene LoadingMenu", "wait 2");
        Assert.Equal(expected, SceneManager.GetActiveScene().name);
        // LoadingMenu clears the flag after reading it.
        Assert.Equal(0, PlayerPrefs.GetInt("QUIT_TO_MENU"));
    }

    [Fact]
    public void SettingsWrittenInOneRunAreThereInTheNext()
    {
        Start();
        Run("send OpeningScene SetBattleSize 12");
        // Closing and starting again must keep the written pref, and the first-run panel still
        // shows.
        Game.Close();
        Start();
        Assert.Equal(12, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM"));
        Assert.True(Obj("Canvas/FirstTimeStuff").activeSelf);
    }
}
