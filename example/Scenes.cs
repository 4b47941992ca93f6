/*
 * Registers the game's sound clips, font, prefabs and scenes, and builds the opening and loading
 * scenes. Register clears Resources and resets SceneManager before filling them again, so it can
 * be called more than once. Each scene is registered with a builder method that creates its
 * objects when the scene loads. LoadingText is shared by the opening, loading and match-over
 * screens.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Build;

/// <summary>
/// The game's scenes and resources, built in code: each builder makes what the scene's scripts use.
/// </summary>
public static partial class Scenes
{
    public const string Opening = "OpeningScene";

    /// <summary>
    /// Each folder registers one clip, at the path "&lt;folder&gt;/&lt;folder&gt;1"; for example,
    /// "Zombie" becomes "Zombie/Zombie1".
    /// </summary>
    public static readonly string[] SoundFolders =
    {
        "WalkDirt", "WalkGravel", "WalkMetal", "WalkWood", "Foley", "MaleShouts", "FemaleShouts", "MaleDamage",
        "FemaleDamage", "MaleDeath", "FemaleDeath", "BulletShell", "FleshHit", "NonFleshHit", "Explosions", "MaleAttack",
        "FemaleAttack", "BulletFlyBy", "Map", "DeepLaugh", "SimpleClick", "KeyStroke", "Whooshes", "MaleCry", "Zombie"
    };

    public static void Register()
    {
        // Clearing first means a second call does not register the same entries twice.
        Resources.Clear();
        foreach (var folder in SoundFolders)
            Resources.Register(folder + "/" + folder + "1", Clip(folder + "1", 0.5f));
        Resources.Register("JapaneseFont", new TMP_FontAsset {name = "JapaneseFont"});
        Prefabs.Register();

        SceneManager.Reset();
        // The opening scene is the only one registered with 0; all the others use -1.
        SceneManager.Register(Opening, 0, BuildOpening);
        SceneManager.Register("LoadingMenu", -1, BuildLoading);
        SceneManager.Register("LoadingMenuZombies", -1, BuildLoading);
        SceneManager.Register("MainMenu", -1, BuildMainMenu);
        SceneManager.Register("MatchOverScene", -1, BuildMatchOver);
        RegisterMaps();
    }

    /// <summary>
    /// Adds the "Loading" text with its six translations, shared by every loading screen.
    /// </summary>
    static TextMeshProUGUI LoadingText(Transform parent)
    {
        var loading = Text("LoadingText", parent, "Loading");
        Translated(loading, "読み込み中", "Caricamento", "Chargement", "Cargando", "Laden", "加载中");
        return loading;
    }

    /// Scene 0: first-time choices or the splash, the loading bar, the version and the music player.
    static void BuildOpening()
    {
        var canvas = Obj("Canvas");
        var firstTime = Obj("FirstTimeStuff", canvas.transform);
        Text("Question", firstTime.transform, "How big should your battles be?");
        // The button label shows double the size: 10, 18 and 30 give "20 soldiers", "36 soldiers"
        // and "60 soldiers".
        foreach (var size in new[] {10, 18, 30}) Text("BattleSize" + size, firstTime.transform, size * 2 + " soldiers");
        var splash = Obj("SplashScreen", canvas.transform);
        Text("PressAnyKey", splash.transform, "Press any key");
        var splashStuff = Obj("SplashScreenStuff", canvas.transform);
        Image("Logo", splashStuff.transform);
        var loadingStuff = Obj("LoadingStuff", canvas.transform, false);
        var text = LoadingText(loadingStuff.transform);
        var bar = Image("LoadingBar", loadingStuff.transform);
        bar.fillAmount = 0;
        Add<ChangeToVersionNumber>(Text("Version", canvas.transform).gameObject);

        Add<OpeningScene>(Obj("OpeningScene"), o =>
        {
            o.firstTimeStuff = firstTime;
            o.splashScreen = splash;
            // Only the first-time group is listed in toReset.
            o.toReset = new[] {firstTime};
        });
        Add<LoadingBarScript>(Obj("LoadingBarScript"), l =>
        {
            l.loadingText = text;
            l.loadingImage = bar;
            l.splashScreen = splash;
            l.splashScreenStuff = splashStuff;
            l.openingSceneStuff = loadingStuff;
            l.isOpeningScene = true;
            // This is the only loading bar set up with the opening-scene flags and resolution
            // setting; the other scenes' bars get just a text and an image.
            l.setResolution = true;
        });
        Add<MusicPlayer>(Obj("MusicPlayer"), m =>
        {
            m.musicTracks = new[] {Clip("Track1", 120), Clip("Track2", 100), Clip("Track3", 90)};
            m.winMusicTracks = new[] {Clip("Victory1", 30)};
            m.defeatMusicTracks = new[] {Clip("Defeat1", 30)};
        });
    }

    /// LoadingMenu and LoadingMenuZombies: the loading bar starts at once and loads the chosen map.
    static void BuildLoading()
    {
        var canvas = Obj("Canvas");
        var text = LoadingText(canvas.transform);
        var bar = Image("LoadingBar", canvas.transform);
        bar.fillAmount = 0;
        Add<LoadingBarScript>(Obj("LoadingBarScript"), l =>
        {
            l.loadingText = text;
            l.loadingImage = bar;
        });
    }
}
