/*
 * Checks the regular battle flow: team names and colours at the start, weapon choice and respawn,
 * points lowered by kills and the end screen, pausing, the map toggle, spawn areas and the kill
 * statistics written to PlayerPrefs. Soldier counts come from the current ControllerScript's
 * targets by team ID. Tests advance time with Run commands and read UI text and active flags by
 * hierarchy path.
 */
using System.Linq;
using TacticalAI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests : HostTest
{
    private static GameStateManager State => GameManagerScript.GetGameStateManager();
    private static int Soldiers(int team) => ControllerScript.currentController.GetCurrentTargetsWithIDs(new[] {team}).Length;

    [Fact]
    public void StartNamesTheTeamsThenShowsWeaponChoiceAndPoints()
    {
        // TEAM_ID 2 and ENEMY_ID 3 choose the team names and colours shown; team 2 is shown as
        // Red.
        Start(("AI_COUNT_PER_TEAM", 5), ("TEAM_ID", 2), ("ENEMY_ID", 3));
        Run("scene 1", "frames 1");
        Assert.Equal("Red", Text("GameManager/GameStartTransition/AlliedTeamName1"));
        Assert.Equal(HelperFunctions.TeamIdToColor(3), Obj("GameManager/GameStartTransition/HostileTeamName1").GetComponent<TMPro.TMP_Text>().color);
        Assert.False(Obj("WeaponSelection").activeSelf);
        // Weapon selection and the points panel appear only after the start transition, checked at
        // 2.9 s.
        Run("wait 2.9");
        Assert.True(Obj("WeaponSelection").activeSelf && Obj("GameManager/GameStates").activeSelf);
        // With 5 soldiers a team the allied pool shows 110 and the hostile bar starts full.
        Assert.Equal("110", Text("GameManager/GameStates/Points0"));
        Assert.Equal(1f, Obj("GameManager/GameStates/HostileBar").GetComponent<UnityEngine.UI.Image>().fillAmount);
    }

    [Fact]
    public void ChoosingWeaponsAndRespawnSpawnsThePlayerNearTheCameraAndTheTeamsOnce()
    {
        Spawn();
        // Spawn's defaults are primary 4 and secondary 1; of the 18 HaveWeapons slots only 1 and 4
        // are set, and the Kar98 is drawn.
        Assert.Equal((4, 1), (PlayerPrefs.GetInt("PRIMARY_WEAPON"), PlayerPrefs.GetInt("SECONDARY_WEAPON")));
        var player = State.Playercontroller;
        Assert.InRange(Vector3.Distance(player.transform.position, Obj("SpawnArea0").transform.position), 0, 5);
        Assert.Equal(new[] {1, 4}, Enumerable.Range(0, 18).Where(i => player.GetComponent<weaponselector>().HaveWeapons[i]));
        Assert.True(Obj("Player(Clone)/Controller/MainCamera/Weapons/Kar98").activeSelf);
        Run("wait 5");
        Assert.Equal((3, 3), (Soldiers(0), Soldiers(1)));
        // KillPlayer, then Space after 6.5 s, brings back the weapon selection.
        Run("send GameManager KillPlayer", "wait 6.5", "press Space", "wait 0.5");
        Assert.True(Obj("WeaponSelection").activeSelf);
        // The clicks pick MP40 as primary and Shovel as secondary, stored as 8 and 0, then
        // respawn; 6 s later the counts are still 3 and 3, so respawning does not spawn the teams
        // again.
        Run("mouse 0 0", "click 0", "point " + Gun("MP40"), "frames 1", "click 0", "point " + Gun("Shovel"), "frames 1", "click 0",
            "point WeaponSelection/SelectionStuff/RespawnButton", "frames 1", "click 0", "wait 6");
        Assert.Equal((8, 0), (PlayerPrefs.GetInt("PRIMARY_WEAPON"), PlayerPrefs.GetInt("SECONDARY_WEAPON")));
        Assert.Equal((3, 3), (Soldiers(0), Soldiers(1)));
    }

    [Fact]
    public void KillsLowerPointsAndTheLastPointEndsTheBattleOnce()
    {
        Spawn();
        Run("wait 5");
        var enemy = Object.FindObjectsOfType<HealthScript>().First(h => h.GetComponent<TargetScript>().myTeamID == 1);
        // Two HitBox hits of 60 kill the enemy.
        enemy.GetComponentInChildren<HitBox>().Damage(60);
        enemy.GetComponentInChildren<HitBox>().Damage(60);
        Run("frames 1");
        Assert.Equal("65", Text("GameManager/GameStates/Points1"));
        // Hostile points go from 66 to 65 and the bar shows 65/66 to three decimals.
        Assert.Equal(65f / 66, Obj("GameManager/GameStates/HostileBar").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
        Assert.Equal(2, Soldiers(1));
        Run("wait 5.1");
        // The dead enemy is replaced within 5.1 s.
        Assert.Equal(3, Soldiers(1));
        State.ReducePoints(1, 65);
        // Team 1's remaining 65 points end the battle as a win; lowering team 0 by its full 66
        // afterwards must not switch it to defeat.
        State.ReducePoints(0, 66);
        Assert.True(Obj("GameManager/VictoryStuff").activeSelf);
        Assert.False(Obj("GameManager/DefeatStuff").activeSelf);
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("p_W"), PlayerPrefs.GetInt("WON_LAST_BATTLE")));
        Run("wait 3.1");
        Assert.Equal("MatchOverScene", SceneManager.GetActiveScene().name);
        // Two enemy kills (the HitBox kill and the 65-point call) and no team kill give p_K_D 2;
        // the team 0 call after the end does not count as a team kill, and the _C keys stay 0.
        Assert.Equal((2, 0, 2f, 0, 0), (PlayerPrefs.GetInt("p_EK"), PlayerPrefs.GetInt("p_TK"), PlayerPrefs.GetFloat("p_K_D"),
            PlayerPrefs.GetInt("p_EK_C"), PlayerPrefs.GetInt("p_TK_C")));
    }

    [Fact]
    public void CancelPausesAndResumesAndThePauseMenuLeadsBackToTheMenu()
    {
        Spawn();
        Run("press Cancel");
        // Cancel pauses at once: time scale 0, HUD panels hidden, pause menu shown with its Pause
        // trigger set and the cursor unlocked.
        Assert.Equal(0, Time.timeScale);
        Assert.True(Obj("GameManager/PauseMenu").activeSelf);
        Assert.False(Obj("GameManager/PlayerStates").activeSelf || Obj("GameManager/GameStates").activeSelf);
        Assert.True(Obj("GameManager/PauseMenu").GetComponent<Animator>().IsTriggerSet("Pause"));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Run("press Cancel", "wait 0.2");
        // A second Cancel restores time, but the menu stays active at 0.2 s and is gone by 0.4 s,
        // when the player HUD is back.
        Assert.Equal(1, Time.timeScale);
        Assert.True(Obj("GameManager/PauseMenu").activeSelf);
        Run("wait 0.2");
        Assert.False(Obj("GameManager/PauseMenu").activeSelf);
        Assert.True(Obj("GameManager/PlayerStates").activeSelf);
        // MainMenu from the pause menu goes through MatchOverScene; Space there reaches the
        // MainMenu scene within 2 s.
        Run("press Cancel", "send GameManager MainMenu", "frames 1");
        Assert.Equal("MatchOverScene", SceneManager.GetActiveScene().name);
        Run("press Space", "wait 2");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MapCyclesAndZoomsTheMinimapThatFollowsTheCamera()
    {
        Spawn();
        var cam = Obj("GameManager/MiniMapCamera(Clone)");
        Run("wait 2");
        // The minimap camera must sit at height 30 above the main camera: lowering it to the main
        // camera's height must land within 1 unit of it.
        Assert.InRange(Vector3.Distance(Camera.main.transform.position, cam.transform.position - new Vector3(0, 30 - Camera.main.transform.position.y, 0)), 0, 1);
        Assert.Equal(30, cam.transform.position.y, 1);
        Run("press Map");
        Assert.False(Obj("GameManager/MiniMap").activeSelf);
        Assert.True(Obj("GameManager/BigMap").activeSelf);
        // Each Map press steps minimap, big map at orthographic size 60, no map at size 80, then
        // minimap again.
        Assert.Equal(60, cam.GetComponent<Camera>().orthographicSize);
        Run("press Map");
        Assert.False(Obj("GameManager/MiniMap").activeSelf || Obj("GameManager/BigMap").activeSelf);
        Assert.Equal(80, cam.GetComponent<Camera>().orthographicSize);
        Run("press Map");
        Assert.True(Obj("GameManager/MiniMap").activeSelf);
    }

    [Fact]
    public void EnemiesNeverSpawnAtTheAreaNearestTheCamera()
    {
        Spawn(("AI_COUNT_PER_TEAM", 12));
        Run("wait 5");
        var near = Obj("SpawnArea0").transform.position;
        var enemies = ControllerScript.currentController.GetCurrentTargetsWithIDs(new[] {1});
        Assert.Equal(12, enemies.Length);
        // All 12 enemies must be more than 20 units from SpawnArea0 while every ally stays within
        // 5 of it.
        Assert.All(enemies, e => Assert.True(Vector3.Distance(e.transform.position, near) > 20));
        Assert.All(ControllerScript.currentController.GetCurrentTargetsWithIDs(new[] {0}),
            a => Assert.True(Vector3.Distance(a.transform.position, near) < 5));
    }

    [Fact]
    public void ReducePointsKeepsCommanderKillsApartAndIgnoresZombieMode()
    {
        // With GameMode 4 one team 0 call and two team 1 calls reach only the _C keys: p_TK_C 1,
        // p_EK_C 2 and p_K_D_C 2, while p_EK and p_TK stay 0.
        Spawn(("GameMode", 4));
        State.ReducePoints(0, 1);
        State.ReducePoints(1, 1);
        State.ReducePoints(1, 1);
        Run("scene MainMenu");
        Assert.Equal((0, 0, 1, 2, 2f), (PlayerPrefs.GetInt("p_EK"), PlayerPrefs.GetInt("p_TK"), PlayerPrefs.GetInt("p_TK_C"),
            PlayerPrefs.GetInt("p_EK_C"), PlayerPrefs.GetFloat("p_K_D_C")));
    }

    /// <summary>
    /// Each row clicks one weapon button and reads its index back from PRIMARY_WEAPON; Shovel 0 and
    /// Sten 17 are the ends of the 18 slots.
    /// </summary>
    [Theory]
    [InlineData("Shovel", 0)]
    [InlineData("DualColt", 3)]
    [InlineData("Panzershreck", 15)]
    [InlineData("Sten", 17)]
    public void SelectWeaponMapsNamesToIndices(string gun, int index)
    {
        Start(("AI_COUNT_PER_TEAM", 1));
        Run("scene 1", "wait 3", "point " + Gun(gun), "frames 1", "click 0");
        Assert.Equal(index, PlayerPrefs.GetInt("PRIMARY_WEAPON"));
    }
}
