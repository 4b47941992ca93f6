/*
 * Builds the main menu and match-over scenes from code: every GameObject, component and text that
 * the menu and result scripts need is created here and handed to them through their public fields.
 * Menu screens share one helper that gives them the same in and out animations. Sliders share a
 * helper that sets their range and integer steps. BuildMainMenu creates the screens, settings
 * controls, map holders, showcase slots and leaderboard before it wires them into MainMenuScript.
 * BuildMatchOver sets up the win, lose and zombie-score panels along with the loading bar that
 * follows them.
 */
using System.Linq;
using LapinerTools.Steam.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static partial class Scenes
{
    /// <summary>
    /// Every menu screen sits under the canvas, is made with the false flag, and gets the same
    /// "MoveGUIIn" and "MoveGUIOut" clips of 0.5 each, so screens can be swapped with matching
    /// transitions.
    /// </summary>
    static GameObject MenuScreen(string name, Transform canvas)
    {
        var screen = Obj(name, canvas, false);
        Animation(screen, ("MoveGUIIn", 0.5f), ("MoveGUIOut", 0.5f));
        return screen;
    }

    /// <summary>
    /// wholeNumbers makes the slider step in integers, so the mouse sensitivity slider (1 to 300)
    /// can only take 300 values.
    /// </summary>
    static Slider Slider(string name, Transform parent, float min, float max)
    {
        return Add<Slider>(Obj(name, parent), s =>
        {
            s.minValue = min;
            s.maxValue = max;
            s.wholeNumbers = true;
        });
    }

    /// The main menu: its screens, settings, team and map choice, showcase, rankings and the player's name.
    static void BuildMainMenu()
    {
        var cam = Obj("MenuCamera");
        cam.tag = "MainCamera";
        Add<Camera>(cam);
        // Add returns the new component and the lambda configures it; the camera's Animator starts
        // disabled and is handed to MainMenuScript as camAnimator below.
        var camAnimator = Add<Animator>(cam, a => a.enabled = false);

        var canvas = Obj("Canvas");
        var main = MenuScreen("Main", canvas.transform);
        var play = Text("PlayLabel", main.transform, "Play");
        Translated(play, "プレイ", "Gioca", "Jouer", "Jugar", "Spielen", "开始");
        Add<SetPlayersName>(Text("PlayerName", main.transform).gameObject);
        var credits = MenuScreen("Credits", canvas.transform);
        Text("CreditsText", credits.transform, "Made with toy soldiers");
        var settings = MenuScreen("Settings", canvas.transform);
        var playScreen = MenuScreen("Play", canvas.transform);
        var skirmish = MenuScreen("Skirmish", canvas.transform);
        var zombie = MenuScreen("Zombie", canvas.transform);
        var chooseTeam = MenuScreen("ChooseTeam", canvas.transform);
        var ambush = MenuScreen("Ambush", canvas.transform);
        var ranking = MenuScreen("Ranking", canvas.transform);
        var command = MenuScreen("Command", canvas.transform);
        var showcase = MenuScreen("Showcase", canvas.transform);
        // Short alias for the settings screen, the parent of most controls wired below.
        var s = settings.transform;

        var mapHolder = Obj("MapHolder", skirmish.transform);
        // Map objects are numbered from 1, so with a mapCount of 3 they are Map1, Map2 and Map3.
        for (var i = 1; i <= HelperFunctions.mapCount; i++) Obj("Map" + i, mapHolder.transform, false);
        var mapSprites = Obj("MapSpriteHolder", skirmish.transform);
        // The array is zero-based while the names start at 1, so ambushMaps[0] is "AmbushMap1".
        var ambushMaps = Enumerable.Range(1, HelperFunctions.mapCount).Select(i => Obj("AmbushMap" + i, ambush.transform)).ToArray();
        // The three entry texts are children of the leaderboard object, named Entry1 to Entry3,
        // and fill entryTexts in that order.
        var board = Add<SteamLeaderboardsUI>(Obj("Leaderboard", ranking.transform),
            l => l.entryTexts = Enumerable.Range(1, 3).Select(i => Text("Entry" + i, l.transform)).ToArray());

        // The showcase root has no parent and sits at a fixed world position; its six children are
        // Slot0 to Slot5.
        var showcaseObjects = Obj("ShowcaseObjects", null, new Vector3(6.725281f, 0.09376526f, 0f));
        for (var i = 0; i < 6; i++) Obj("Slot" + i, showcaseObjects.transform, false);
        var menu = Obj("MenuManager");
        Add<SoundDistributor>(menu);
        // SoundDistributor has to be added before MainMenuScript: the soldier's
        // ActivateAnimationTrigger below gets it through GetComponent, which would find nothing if
        // the order were reversed.
        Audio(menu);
        Add<MainMenuScript>(menu, m =>
        {
            m.canvasObj = canvas;
            m.mainMenuBasic = main;
            m.mainMenuCredits = credits;
            m.mainMenuSettings = settings;
            m.mainMenuPlay = playScreen;
            m.mainMenuSkirmish = skirmish;
            m.mainMenuZombie = zombie;
            m.mainMenuChooseTeam = chooseTeam;
            m.mainMenuAmbush = ambush;
            m.mainMenuRanking = ranking;
            m.mainMenuCommand = command;
            // The choose-team showcase is a root object and not part of the canvas, and the
            // soldier model with its trigger lives under it.
            m.chooseTeamShowcase = Obj("ChooseTeamShowcase");
            var soldier = Obj("Soldier", m.chooseTeamShowcase.transform);
            Add<Animator>(Obj("Model", soldier.transform));
            Audio(soldier);
            Add<ActivateAnimationTrigger>(soldier, a => a.soundDistributor = menu.GetComponent<SoundDistributor>());
            var zombieIdle = Obj("ZombieIdle", zombie.transform);
            Add<Animator>(Obj("Model", zombieIdle.transform));
            Add<RandomIdleAnimationZombie>(zombieIdle);
            m.showcase = showcase;
            m.showcaseObjects = showcaseObjects;
            m.camAnimator = camAnimator;
            m.vsync = Text("VSync", s);
            m.language = Text("Language", s);
            m.quality = Text("Quality", s);
            m.camEffects = Text("CameraEffects", s);
            m.fullScreenIndicator = Text("FullScreen", s);
            m.resolutionIndicator = Text("Resolution", s);
            m.comicIndicator = Text("Comic", s);
            m.terrainDetailsIndicator = Text("TerrainDetails", s);
            m.cloudsIndicator = Text("Clouds", s);
            m.birdsIndicator = Text("Birds", s);
            m.resolutionDropdown = Add<TMP_Dropdown>(Obj("ResolutionDropdown", s), d => d.captionText = Text("Caption", d.transform));
            m.volumeSlider = Slider("VolumeSlider", s, 0, 100);
            m.volumeIndicator = Text("VolumeIndicator", s);
            m.volumeValue = Text("VolumeValue", s);
            m.musicVolumeSlider = Slider("MusicVolumeSlider", s, 0, 100);
            m.musicVolumeIndicator = Text("MusicVolumeIndicator", s);
            m.mouseSensitivitySlider = Slider("MouseSensitivitySlider", s, 1, 300);
            m.mouseSensitivity = Text("MouseSensitivity", s);
            m.mouseSensitivityIndicator = Text("MouseSensitivityIndicator", s);
            m.mouseSmoothingSlider = Slider("MouseSmoothingSlider", s, 0, 100);
            m.mouseSmoothnessIndicator = Text("MouseSmoothnessIndicator", s);
            m.invertedOff = Obj("InvertedOff", s);
            m.invertedOn = Obj("InvertedOn", s);
            m.aiSlider = Slider("AiSlider", playScreen.transform, 2, 100);
            m.aiCountIndicator = Text("AiCountIndicator", playScreen.transform);
            // numberOfAis is on the main screen, while the slider and aiCountIndicator that go
            // with it are on the play screen.
            m.numberOfAis = Text("NumberOfAis", main.transform);
            // Four warning objects, Warning0 to Warning3, are created with the false flag on the
            // play screen.
            m.warnings = Enumerable.Range(0, 4).Select(i => Obj("Warning" + i, playScreen.transform, false)).ToArray();
            m.zombieCountSlider = Slider("ZombieCountSlider", zombie.transform, 10, 100);
            m.zombieCountIndicator = Text("ZombieCountIndicator", zombie.transform);
            // Both texts are named "Difficulty"; index 0 is on the zombie screen and index 1 is on
            // the main screen.
            m.difficultyIndicators = new[] {Text("Difficulty", zombie.transform), Text("Difficulty", main.transform)};
            m.spawnZombieTeamIndicator = Text("SpawnZombieTeam", zombie.transform);
            // The holder has a null parent and is made with the false flag.
            m.holder = Obj("Holder", null, false);
            m.mapSpriteHolder = mapSprites;
            m.mapHolder = mapHolder.transform;
            m.ambushMap = ambushMaps;
            m.leaderBoard = board;
        });
    }

    /// The match-over screen: the result panel is the splash, so any key goes back to the main menu.
    static void BuildMatchOver()
    {
        var canvas = Obj("Canvas");
        var result = Obj("Result", canvas.transform);
        var win = Obj("WinStuff", result.transform);
        Text("Title", win.transform, "Victory!");
        var lose = Obj("LoseStuff", result.transform);
        Text("Title", lose.transform, "Defeat!");
        var zombies = Obj("ZombieScores", result.transform);
        // The loading group sits beside the result panel rather than inside it, and is made with
        // the false flag.
        var loading = Obj("LoadingStuff", canvas.transform, false);
        var bar = Image("LoadingBar", loading.transform);
        // The bar starts empty so LoadingBarScript can fill it from 0.
        bar.fillAmount = 0;
        Add<BattleOverManager>(Obj("BattleOverManager"), b =>
        {
            b.randomMessage = Text("Message", result.transform);
            // The three quotes are the set that randomMessage is filled from.
            b.texts = new[] {"War never changes.", "The toys will march again.", "Every battle ends in the toy box."};
            b.WinStuff = win;
            b.LoseStuff = lose;
            b.zombieScores = zombies;
            b.difficulty = Text("Difficulty", zombies.transform);
            // Each score is a pair of a text and its shadow copy; index 0 is the text and index 1
            // is the shadow.
            b.zombiesKilled = new[] {Text("Killed", zombies.transform), Text("KilledShadow", zombies.transform)};
            b.zombiesHighscores = new[] {Text("HighScore", zombies.transform), Text("HighScoreShadow", zombies.transform)};
        });
        Add<LoadingBarScript>(Obj("LoadingBarScript"), l =>
        {
            l.loadingText = LoadingText(loading.transform);
            l.loadingImage = bar;
            l.splashScreen = result;
        });
    }
}
