/*
 * Checks the random skirmish builder: the dropped rocks and houses, the freeze by 3.7 s into the
 * build, the spawn areas, and the battle start with the player spawning near one area. Copies
 * counts the clones under Map by prefab name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RandomMapTests : HostTest
{
    private static int Copies(params string[] names) =>
        Obj("Map").GetComponentsInChildren<Transform>().Count(t => names.Any(n => t.name == n + "(Clone)"));

    [Fact]
    public void BuilderDropsFreezesPlacesSpawnsAndStartsTheBattle()
    {
        Start(("AI_COUNT_PER_TEAM", 2), ("SCENE_INDEX", -1));
        Run("scene LoadingMenu", "wait 0.3");
        Assert.Equal("RandomSkirmish", SceneManager.GetActiveScene().name);
        Assert.Equal(10, Time.timeScale);
        // At ten times speed, 6 to 11 rocks or boulders and 3 to 5 houses or barns are dropped.
        Assert.InRange(Copies("Rock", "Boulder"), 6, 11);
        Assert.InRange(Copies("House", "Barn"), 3, 5);
        Run("wait 2.5");
        Assert.False(Obj("MapBuilder/Fence").activeSelf);
        // The fence and the game manager stay off until the freeze.
        Assert.False(Obj("GameManager").activeSelf);
        Run("wait 1.2");
        Assert.True(Obj("MapBuilder/Fence").activeSelf);
        Assert.Equal(1, Time.timeScale);
        // After the freeze, Map is unparented, every body is kinematic with its collider bottom at
        // 0, and no mesh collider is convex.
        Assert.Null(Obj("Map").transform.parent);
        Assert.All(Obj("Map").GetComponentsInChildren<Rigidbody>(), b => Assert.True(b.isKinematic));
        Assert.All(Obj("Map").GetComponentsInChildren<Rigidbody>(), b => Assert.Equal(0, b.GetComponent<Collider>().bounds.min.y, 3));
        Assert.All(Obj("Map").GetComponentsInChildren<MeshCollider>(), c => Assert.False(c.convex));
        var areas = GameObject.FindGameObjectsWithTag("SpawnArea");
        // There are either four or nine spawn areas, each with ten points and no rigidbodies.
        Assert.Contains(areas.Length, new[] {4, 9});
        Assert.All(areas, a => Assert.Equal(10, a.transform.childCount));
        Assert.All(areas.SelectMany(a => a.GetComponentsInChildren<Transform>().Skip(1)), p => Assert.Null(p.GetComponent<Rigidbody>()));
        Assert.Equal(new Vector3(0, 30, 0), Obj("GameManager").transform.position);
        Assert.False(Obj("Canvas/SplashScreen").activeSelf);
        Run("wait 3", "point " + Gun("Garand"), "frames 1", "click 0", "point " + Gun("Luger"), "frames 1", "click 0",
            "point WeaponSelection/SelectionStuff/RespawnButton", "frames 1", "click 0", "wait 6");
        var player = GameManagerScript.GetGameStateManager().Playercontroller.transform.position;
        // The player spawns within 12 units of some spawn area, and four targets exist.
        Assert.Contains(areas, a => Vector3.Distance(a.transform.position, player) < 12);
        Assert.Equal(4, TacticalAI.ControllerScript.currentController.GetCurrentTargets().Length);
    }

    [Fact]
    public void FallenObjectsGoAndCellsWithoutGroundGetNoSpawnArea()
    {
        Start();
        Run("scene RandomSkirmish", "frames 1");
        var fallen = Obj("Map").GetComponentsInChildren<Rigidbody>().First(b => b.name.Contains("(Clone)")).gameObject;
        // Sinking a dropped object just below the ground makes the freeze step remove it.
        fallen.transform.position = new Vector3(0, -0.1f, 0);
        Run("wait 3.3");
        // With Map inactive, the spawn area raycasts hit nothing, so no area is made and an error
        // is logged.
        Obj("Map").SetActive(false);
        Run("wait 0.5");
        Assert.False(fallen);
        Assert.Empty(GameObject.FindGameObjectsWithTag("SpawnArea"));
        Assert.Contains("Error: SpawnArea could not be created (raycast not hit).", Log.ToString());
    }
}
