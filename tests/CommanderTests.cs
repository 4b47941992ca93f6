/*
 * Drives commander mode end to end through the HostTest helpers. Commander starts with
 * AI_COUNT_PER_TEAM at 4 and opens the CommanderMap scene, PlaceSpawns waits for the generated map
 * and clicks the player's spawns onto free ground, and each test then checks scene objects, canvas
 * counters and PlayerPrefs. Every click goes through ClickAt, which projects a world point with
 * the main camera, so the tests rely on that camera framing the points Free returns. Free and
 * Restricted both come from the SpawnRestriction renderer's bounds, so the player's points lie on
 * the side opposite that area.
 */
using System.Linq;
using TacticalAI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CommanderTests : HostTest
{
    private static CommanderMapBuilder Builder => Object.FindObjectOfType<CommanderMapBuilder>();
    /// <summary>
    /// These are the world-space bounds of the restricted area. Their center gives the direction to
    /// the enemy side in Free and the aim point for heavy weapons.
    /// </summary>
    private static Bounds Restricted => Obj("SpawnRestriction").GetComponent<Renderer>().bounds;
    /// <summary>
    /// Reads a counter label under the canvas, for example
    /// Count("SpawnHolder/SpawnRemainingIndicator").
    /// </summary>
    private static string Count(string holder) => Text("Canvas/" + holder);

    /// Clicks with the given mouse button where the world point appears on the map camera.
    private void ClickAt(Vector3 world, int button = 0)
    {
        // Only the screen x and y of the projected point become the mouse position; the depth is
        // dropped.
        var p = Camera.main.WorldToScreenPoint(world);
        Run("mouse " + p.x + " " + p.y, "click " + button);
    }

    /// A free ground point: on the player's side, away from the restricted third.
    private static Vector3 Free(int i)
    {
        // This is the direction from the origin to the restricted area, and it keeps any y
        // component of the center.
        var toEnemy = Restricted.center.normalized;
        var side = Vector3.Cross(Vector3.up, toEnemy);
        // The point lies twenty units away from the restricted area and is shifted sideways by i *
        // 7 - 20. For example, i = 0 gives -20, i = 3 gives 1 and i = 5 gives 15, so the points
        // sit seven units apart along one line.
        return -toEnemy * 20 + side * (i * 7 - 20);
    }

    private void Commander(int size = 0, params (string key, object value)[] prefs)
    {
        Start(prefs.Append(("AI_COUNT_PER_TEAM", (object) 4)).ToArray());
        // Goes through the opening and the main menu, then asks the menu for commander mode with
        // the given map size.
        Run("press Space", "wait 3", "send MenuManager PlayCommandMode", $"send MenuManager PlayCommanderMode {size}", "wait 0.3");
        Assert.Equal("CommanderMap", SceneManager.GetActiveScene().name);
    }

    /// Waits for the map and the enemy spawns, then places the player's spawns.
    private void PlaceSpawns(int count)
    {
        // Lets the map build and the enemy spawns appear before any click.
        Run("wait 10", "press Space", "frames 2");
        for (var i = 0; i < count; i++) ClickAt(Free(i));
    }

    [Fact]
    public void SizeAddsSpawnsHeavyWeaponsGroundAndCamera()
    {
        Commander(1);
        // Size 1 scales the ground to 15 and sets the camera size to 81.
        Assert.Equal(new Vector3(15, 6, 15), Obj("Ground").transform.localScale);
        Assert.Equal(81, Camera.main.orthographicSize);
        PlaceSpawns(1);
        // The spawn point clones minus one must equal eight. With one spawn placed, seven remain
        // on the counter.
        Assert.Equal(8, Engine.SceneObjects().Count(g => g.name == "SpawnPoint(Clone)") - 1);
        Assert.Equal("7", Count("SpawnHolder/SpawnRemainingIndicator"));
    }

    [Fact]
    public void TheMapBuildsFreezesAndPlacesEnemySpawnsInTheFarThird()
    {
        Commander();
        Assert.Equal(10, Time.timeScale);
        var copies = Obj("Ground/GeneratedMapStuff").transform.Cast<Transform>().ToList();
        Assert.InRange(copies.Count, 6, 11);
        // Lifts the first dropped copy far away so that the freeze step has to remove it.
        copies[0].position = new Vector3(100, 30, 0);
        Run("wait 2.6");
        Assert.Equal(1, Time.timeScale);
        // Unity's bool conversion is false for a destroyed object.
        Assert.False(copies[0]);
        Assert.All(copies.Skip(1), c => Assert.True(c.GetComponent<Rigidbody>().isKinematic));
        // The other copies lie frozen, with their collider bottoms at 0.05 to three decimals.
        Assert.All(copies.Skip(1), c => Assert.Equal(0.05f, c.GetComponent<Collider>().bounds.min.y, 3));
        Assert.Contains("NavMesh built on Ground", Log.ToString());
        Assert.True(Obj("Canvas/MapFinished").activeSelf);
        Run("wait 3.6");
        // Enemy spawns appear over time, so this early count is lower than the final six.
        var early = Engine.SceneObjects().Count(g => g.name == "SpawnPoint(Clone)");
        Run("wait 3");
        var spawns = Engine.SceneObjects().Where(g => g.name == "SpawnPoint(Clone)").ToList();
        Assert.True(early < spawns.Count);
        Assert.Equal(6, spawns.Count);
        // Positions are dropped to y = 0 before the containment check, so only x and z decide it.
        Assert.All(spawns, s => Assert.True(Restricted.Contains(new Vector3(s.transform.position.x, 0, s.transform.position.z))));
    }

    [Fact]
    public void PlacingAndRemovingSpawnsAndHeavyWeaponsThenTheBattleButton()
    {
        Commander();
        PlaceSpawns(1);
        // A click inside the restricted area places nothing and plays the area's animation.
        ClickAt(Restricted.center);
        Assert.True(Obj("SpawnRestriction").GetComponent<Animation>().isPlaying);
        Assert.Equal("5", Count("SpawnHolder/SpawnRemainingIndicator2"));
        // A right click on the placed spawn removes it, and the counter goes back to six.
        ClickAt(Free(0), 1);
        Assert.Equal("6", Count("SpawnHolder/SpawnRemainingIndicator"));
        for (var i = 0; i < 6; i++) ClickAt(Free(i));
        Run("wait 5");
        // Enemy heavy weapons are picked out by their appearance component and by lying below a
        // height of 1.
        var enemyHeavies = Engine.SceneObjects().Where(g => g.GetComponent<AmbushDefenderAppearance>() && g.transform.position.y < 1).ToList();
        Assert.Equal(4, enemyHeavies.Count);
        Assert.True(Obj("Canvas/HeavyWeaponHolder").activeSelf);
        Run("send MapBuilder SetSelectionIndex 1");
        // With selection 1, a click half a unit from the spawn at Free(1) places a flak and lowers
        // the heavy counter from four to three.
        ClickAt(Free(1) + new Vector3(0, 0, 0.5f));
        Assert.NotNull(Obj("Flak(Clone)"));
        Assert.Equal("3", Count("HeavyWeaponHolder/HeavyRemainingIndicator"));
        Run("frames 2");
        // A right click here takes the flak back, which restores the counter to four.
        ClickAt(Free(1) + Restricted.center.normalized * 10, 1);
        Assert.Equal("4", Count("HeavyWeaponHolder/HeavyRemainingIndicator"));
        for (var i = 0; i < 4; i++)
        {
            // Each heavy weapon takes two clicks. The first places it slightly above the ground,
            // and the second, with the mouse over the restricted center, aims it.
            ClickAt(Free(i) + Vector3.up * 0.1f);
            var aim = Camera.main.WorldToScreenPoint(Restricted.center);
            Run("frames 1", "mouse " + aim.x + " " + aim.y, "frames 2", "click 0", "frames 1");
        }

        // Once all four weapons are placed and aimed, the battle button replaces the heavy weapon
        // panel.
        Assert.True(Obj("Canvas/BattleButton").activeSelf);
        Assert.False(Obj("Canvas/HeavyWeaponHolder").activeSelf);
    }

    [Fact]
    public void StartMatchMakesSpawnAreasSpawnsTeamsAndGunsThatFight()
    {
        Commander();
        PlaceSpawns(6);
        Run("wait 5");
        for (var i = 0; i < 4; i++)
        {
            ClickAt(Free(i));
            var aim = Camera.main.WorldToScreenPoint(Restricted.center);
            Run("frames 1", "mouse " + aim.x + " " + aim.y, "frames 2", "click 0", "frames 1");
        }

        Run("send MapBuilder StartMatch", "wait 0.1");
        // Both spawn areas get 42 spawn points each.
        Assert.Equal(42, GameObject.FindGameObjectWithTag("SpawnAreaDefender").transform.childCount);
        Assert.Equal(42, GameObject.FindGameObjectWithTag("SpawnAreaAttacker").transform.childCount);
        Assert.True(Obj("Canvas/CommanderStartTransition").activeSelf);
        Assert.Equal("100", Text("GameManager/GameStates/Points0"));
        Run("wait 8");
        // After eight seconds there are eight guns in all, counting machine guns and mortars.
        Assert.Equal(8, Object.FindObjectsOfType<GermanMG42_Control>().Length + Object.FindObjectsOfType<MortarAction>().Length);
        Assert.Equal(4, ControllerScript.currentController.GetCurrentTargetsWithIDs(new[] {1}).Count(t => t.transform.name == "Hips"));
        // An enemy soldier stands 10 m in front of one of the player's machine guns.
        var gun = Object.FindObjectsOfType<GermanMG42_Control>().OrderBy(g => Vector3.Distance(g.transform.position, Restricted.center)).Last().transform;
        var enemy = Object.FindObjectsOfType<HealthScript>().First(h => h.GetComponent<TargetScript>().myTeamID == 1);
        enemy.transform.position = gun.position + gun.forward * 10;
        Run("wait 60");
        var points = int.Parse(Text("GameManager/GameStates/Points0")) + int.Parse(Text("GameManager/GameStates/Points1"));
        // After a minute of fighting, the two point totals must add up to less than 200. On
        // failure, the last log line is shown.
        Assert.True(points < 200, Log.ToString().Split('\n').Last());
        // Taking 100 of team 1's points ends the match within about three seconds.
        GameManagerScript.GetGameStateManager().ReducePoints(1, 100);
        Run("wait 3.1");
        Assert.Equal("MatchOverScene", SceneManager.GetActiveScene().name);
        // Ending a commander match stores p_EK_C above zero and leaves p_EK at zero.
        Assert.True(PlayerPrefs.GetInt("p_EK_C") > 0);
        Assert.Equal(0, PlayerPrefs.GetInt("p_EK"));
    }

    [Fact]
    public void CameraOrbitsZoomsAndTogglesTheMapAndPauseKeepsTheHudAway()
    {
        Commander();
        var cam = Camera.main;
        var mask = cam.cullingMask;
        // Holding the middle button with Mouse X at 1 for five frames turns the camera to about 30
        // degrees of yaw.
        Run("hold Mouse2", "axis Mouse X 1", "frames 5", "axis Mouse X 0", "release Mouse2");
        Assert.InRange(cam.transform.eulerAngles.y, 29, 31);
        // Scrolling clamps the orthographic size to 10 at the near end and 100 at the far end.
        Run("scroll 100");
        Assert.Equal(10, cam.orthographicSize);
        Run("scroll -100");
        Assert.Equal(100, cam.orthographicSize);
        Run("press Map");
        // The map key sets the culling mask to -1, which means every layer. A second press
        // restores the saved mask.
        Assert.Equal(-1, cam.cullingMask);
        Run("press Map");
        Assert.Equal(mask, cam.cullingMask);
        Run("wait 3", "press Cancel");
        Assert.True(Obj("GameManager/PauseMenu").activeSelf);
        // The pause menu opens without changing the time scale.
        Assert.Equal(1, Time.timeScale);
        Run("press Cancel", "wait 0.4");
        Assert.False(Obj("GameManager/PauseMenu").activeSelf);
        // After the pause menu closes, the player states stay hidden and the game states remain
        // shown.
        Assert.False(Obj("GameManager/PlayerStates").activeSelf);
        Assert.True(Obj("GameManager/GameStates").activeSelf);
    }

    [Theory]
    [InlineData(1, "Flak")]
    [InlineData(3, "HeavyMG")]
    [InlineData(4, "Artillery")]
    public void SelectionIndexPicksTheHeavyWeaponAndAgainClearsIt(int index, string heavy)
    {
        Commander();
        PlaceSpawns(6);
        Run("wait 5", $"send MapBuilder SetSelectionIndex {index}");
        ClickAt(Free(0));
        Assert.NotNull(Obj(heavy + "(Clone)"));
        // After placing, the same index is sent twice. The private heavySelectionIndex field, read
        // by reflection, must end equal to it.
        Run("click 0", "frames 1", $"send MapBuilder SetSelectionIndex {index}", $"send MapBuilder SetSelectionIndex {index}");
        Assert.Equal(index, (int) typeof(CommanderMapBuilder).GetField("heavySelectionIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Builder));
    }
}
