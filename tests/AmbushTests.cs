/*
 * Drives ambush games (GameMode 2) and checks the outcome on scene objects, PlayerPrefs and the
 * trace log. Each test sets prefs through Spawn or Start, advances play with Run command strings,
 * then reads UI text and active flags by hierarchy path. The cases cover the two-team point panel,
 * flag capture, the MG42 with its crew and the mortar, pooled bullets and the end of a match. Log
 * snapshots taken by length let a test search only the lines written after a given moment.
 */
using System.Linq;
using System.Reflection;
using TacticalAI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AmbushTests : HostTest
{
    private static GameStateManager State => GameManagerScript.GetGameStateManager();
    /// <summary>
    /// Counts the HealthScript objects in the scene whose TargetScript carries the given team ID;
    /// unlike BattleTests it does not ask the controller for its targets.
    /// </summary>
    private static int Soldiers(int team) => Object.FindObjectsOfType<HealthScript>().Count(h => h.GetComponent<TargetScript>()?.myTeamID == team);

    /// Defending 0 defends, 1 or 2 attacks.
    private void Ambush(int defending, params (string key, object value)[] prefs) =>
        Spawn(prefs.Concat(new[] {("GameMode", (object) 2), ("Defending", defending), ("AI_COUNT_PER_TEAM", 10)}).ToArray());

    [Theory]
    [InlineData(0, "Defend!", 2, 16, "SpawnAreaDefender")]
    [InlineData(1, "Attack!", 16, 2, "SpawnAreaAttacker")]
    public void StartSetsPointsPanelAndTeamsForTheSide(int defending, string goal, int allies, int enemies, string spawn)
    {
        Ambush(defending);
        // Both rows expect the same panel: indicator 0 shows 2 and indicator 1 shows 220 on either
        // side; only the goal text and indicator 0's colour follow the side.
        Assert.Equal(("2", "220"), (Text("GameManager/AmbushStates/Indicator0"), Text("GameManager/AmbushStates/Indicator1")));
        Assert.Equal(goal, Text("GameManager/AmbushStates/Goal0"));
        // Indicator 0 takes team 2's colour when the player defends and team 1's when attacking.
        Assert.Equal(defending == 0 ? HelperFunctions.TeamIdToColor(2) : HelperFunctions.TeamIdToColor(1),
            Obj("GameManager/AmbushStates/Indicator0").GetComponent<TMPro.TMP_Text>().color);
        Assert.True(Obj("GameManager/AmbushStates").activeSelf);
        // The player must start within 5 units of the spawn area object named in the row.
        Assert.InRange(Vector3.Distance(State.Playercontroller.transform.position, Obj(spawn).transform.position), 0, 5);
        Run("wait 5");
        // With 10 per team requested, the rows expect 2 allied and 16 hostile soldiers when
        // defending and 16 and 2 when attacking, so the counts follow the side rather than the
        // requested number.
        Assert.Equal((allies, enemies), (Soldiers(0), Soldiers(1)));
        // No object tagged AmmoBox may exist in an ambush.
        Assert.Empty(GameObject.FindGameObjectsWithTag("AmmoBox"));
    }

    [Fact]
    public void ThePlayerTakesFlagsUntilNoneIsLeft()
    {
        Ambush(1, ("SCENE_INDEX", 5));
        // Removing the MG42 and mortar keeps their fire out of the player's run to the flags.
        Object.Destroy(Obj("MG42"));
        Object.Destroy(Obj("Mortar"));
        var player = State.Playercontroller.transform;
        var toFlag = Obj("FlagA").transform.position - player.position;
        // Signed shortest turn from the current heading to the flag; Atan2(x, z) gives a yaw where
        // 0 faces +z, so a flag due +x from a player facing +z gives 90.
        var turn = Mathf.DeltaAngle(player.eulerAngles.y, Mathf.Atan2(toFlag.x, toFlag.z) * Mathf.Rad2Deg);
        // Invariant formatting keeps a dot as the decimal separator under any culture. Mouse X at
        // turn/30 for 10 frames is expected to turn by turn degrees (90 gives 3), and running for
        // (distance − 9)/7 seconds assumes 7 units a second and stops about 9 units short, e.g. 79
        // units gives 10 s.
        Run(System.FormattableString.Invariant($"axis Mouse X {turn / 30}"), "frames 10", "axis Mouse X 0", "wait 0.5", "hold Run", "axis Vertical 1",
            System.FormattableString.Invariant($"wait {(toFlag.magnitude - 9) / 7}"), "axis Vertical 0", "release Run");
        Run("wait 1.1");
        // About a second after arriving, the capture panel shows.
        Assert.True(Obj("GameManager/CaptureFlag").activeSelf);
        Run("wait 20");
        // After 20 s of capturing, the flag mesh sits between −8 and −7 on local x, the cloth
        // shows the FlagGermany material and the fill bar is between 0.5 and 0.6, so capture is
        // part way.
        Assert.InRange(Obj("FlagA/Flag").transform.localPosition.x, -8, -7);
        Assert.Equal("FlagGermany", Obj("FlagA/Flag/Cloth").GetComponent<Renderer>().sharedMaterial.name);
        Assert.InRange(Obj("GameManager/CaptureFlag/Fill").GetComponent<UnityEngine.UI.Image>().fillAmount, 0.5f, 0.6f);
        Run("wait 20");
        // Another 20 s finishes the flag: indicator 0 drops from 2 to 1 and the capture panel
        // hides.
        Assert.Equal("1", Text("GameManager/AmbushStates/Indicator0"));
        Assert.False(Obj("GameManager/CaptureFlag").activeSelf);
        // The player is teleported 3 units beside the second flag instead of steered there; 42 s
        // there must end in victory.
        player.position = Obj("FlagB").transform.position + new Vector3(3, 0, 0);
        Run("wait 42");
        Assert.True(Obj("GameManager/VictoryStuff").activeSelf);
        // SCENE_INDEX 5 becomes AMBUSH_MAP_INDEX 6, and the main menu then shows exactly 6 of the
        // entries AmbushMap1 to AmbushMap20.
        Assert.Equal(6, PlayerPrefs.GetInt("AMBUSH_MAP_INDEX"));
        Run("wait 3", "scene MainMenu", "wait 0.1");
        Assert.Equal(6, Enumerable.Range(1, 20).Count(i => Obj("Canvas/Ambush/AmbushMap" + i).activeSelf));
    }

    [Fact]
    public void WithNoTargetTheMachineGunHoldsFire()
    {
        // Uses Start and loads scene 1 directly instead of the Ambush helper.
        Start(("GameMode", 2), ("Defending", 1));
        Run("scene 1", "wait 10", "trace on");
        // Only log text written after this length is searched, so lines from the first 10 s cannot
        // match.
        var heard = Log.ToString().Length;
        Run("wait 20");
        Assert.DoesNotContain("sound MG42", Log.ToString().Substring(heard));
    }

    [Fact]
    public void TheMachineGunAimsFiresPooledBulletsChargesAndStopsWithItsCrew()
    {
        Ambush(0);
        Run("trace on", "wait 45");
        var barrel = Obj("MG42/AmmoBelt/Barrel").transform;
        var yaw = Mathf.DeltaAngle(Obj("MG42").transform.eulerAngles.y, barrel.eulerAngles.y);
        // The barrel's yaw relative to the gun body must stay within 35 degrees either side, with
        // 0.1 of slack.
        Assert.InRange(yaw, -35.1f, 35.1f);
        var bullets = Engine.SceneObjects().Count(g => g.name == "Bullet(Clone)");
        // Between 1 and 450 bullet clones: firing has happened, and 450 caps how many clones may
        // exist at once.
        Assert.InRange(bullets, 1, 450);
        Assert.Contains("sound MG42: MG42Loop (loop)", Log.ToString());
        Assert.Contains("animator Gunner: trigger charge", Log.ToString());
        Assert.Contains("sound MG42: ChargingHandle", Log.ToString());
        Assert.Contains("animator Loader: isFiring = True", Log.ToString());
        Assert.NotEqual(Vector2.zero, Obj("MG42/AmmoBelt").GetComponent<Renderer>().material.GetTextureOffset("_MainTex"));
        GameObject shell = null;
        // Checks every 5 frames, for up to 500 tries, for a mortar shell above y 100; the check
        // runs before the first advance, and !shell uses Unity's object truth test.
        for (var i = 0; i < 500 && !shell; i++, Run("frames 5"))
            shell = Engine.SceneObjects().FirstOrDefault(g => g.name == "MortarShell(Clone)" && g.transform.position.y > 100);
        var soldier = Object.FindObjectsOfType<HealthScript>().First();
        // The first soldier found is put on the ground under the shell, which must land within 7
        // s, be gone and kill him.
        soldier.transform.position = new Vector3(shell.transform.position.x, 0, shell.transform.position.z);
        Run("wait 7");
        Assert.False(shell);
        Assert.True(soldier.health <= 0);

        var sound = Obj("MG42").GetComponent<AudioSource>();
        // Advances up to 1000 frames until the gun is back on its firing loop before the crew is
        // hit.
        for (var i = 0; i < 1000 && sound.clip.name != "MG42Loop"; i++) Run("frames 1");
        var gunner = Obj("Gunner");
        // Damage 2 turns the gunner into a ragdoll, animator off and every rigidbody
        // non-kinematic, yet the gun control stays while the loader lives.
        gunner.SendMessage("Damage", 2f);
        Assert.False(gunner.GetComponent<Animator>().enabled);
        Assert.All(gunner.GetComponentsInChildren<Rigidbody>(), b => Assert.False(b.isKinematic));
        Assert.NotNull(Obj("MG42").GetComponent<GermanMG42_Control>());
        Obj("Loader").SendMessage("Damage", 1f);
        Obj("Loader").SendMessage("Damage", 1f);
        // Two hits of 1 on the loader, then one frame, must remove the GermanMG42_Control
        // component.
        Run("frames 1");
        Assert.Null(Obj("MG42").GetComponent<GermanMG42_Control>());
        var heard = Log.ToString().Length;
        Run("wait 10");
        // With its crew gone the gun must play no sound for 10 s.
        Assert.DoesNotContain("sound MG42", Log.ToString().Substring(heard));
    }

    [Fact]
    public void BulletsDamageHitBoxesOrTheRootAndPushBodies()
    {
        Ambush(0);
        Run("wait 5");
        var pool = GameManagerScript.GetPoolManager();
        var bullet = Obj("MG42").GetComponent<GermanMG42_Control>().bulletObject;
        Object.Destroy(Obj("MG42"));
        Object.Destroy(Obj("Mortar"));
        Run("wait 3.5");
        // Hips of the first team 1 soldier; the ray and the bullets below all start 20 units
        // behind their target on −z and travel along +z.
        var hips = Object.FindObjectsOfType<HealthScript>().First(h => h.GetComponent<TargetScript>().myTeamID == 1).transform.Find("Hips");
        Physics.Raycast(hips.position + new Vector3(0, 0, -20), Vector3.forward, out var hit);
        // The collider's HitBox leads to the health script whose value the bullet must lower.
        var enemy = hit.collider.GetComponent<HitBox>().myScript;
        pool.GetPoolObject(bullet, hips.position + new Vector3(0, 0, -20), Quaternion.identity);
        Run("wait 0.2");
        // One MG bullet leaves the soldier at 84 health, and another leaves the barrel at 34.
        Assert.Equal(84, enemy.health);
        var barrel = Obj("Barrel").GetComponent<ExplosiveBarrelScript>();
        pool.GetPoolObject(bullet, barrel.transform.position + new Vector3(0, 0, -20), Quaternion.identity);
        Run("wait 0.2");
        Assert.Equal(34, barrel.health);
        var crate = Obj("Crate").GetComponent<Rigidbody>();
        pool.GetPoolObject(bullet, crate.transform.position + new Vector3(0, 0, -20), Quaternion.identity);
        Run("wait 0.2");
        // The crate has no health to lower; a positive z velocity shows the push along the
        // bullet's flight.
        Assert.True(crate.velocity.z > 0);

        // A bullet taken again from the pool flies a whole life of its own, at its own speed.
        Run("wait 0.5");
        // Taken from the pool again; it must still be active at 2.5 s and inactive by 3.1 s, so
        // its lifetime starts anew on reuse.
        var again = pool.GetPoolObject(bullet, new Vector3(0, 50, 0), Quaternion.identity);
        Run("wait 2.5");
        Assert.True(again.activeSelf);
        Run("wait 0.6");
        Assert.False(again.activeSelf);
        // Asking the pool again returns the very same inactive object.
        Assert.Same(again, pool.GetPoolObject(bullet, new Vector3(0, 50, 0), Quaternion.identity));
        var z = again.transform.position.z;
        Run("frames 1");
        // One frame moves a fresh bullet 20 units along z, checked to one decimal place.
        Assert.Equal(20, again.transform.position.z - z, 1);
    }

    [Fact]
    public void AttackerKillsLowerOnlyTheAttackersPoolAndItsEndIsTheDefendersWin()
    {
        Ambush(0, ("SCENE_INDEX", 3));
        // Team 0 losing a point leaves indicator 0 at 2, so only attacking team 1's pool counts
        // down: 220 − 219 leaves 1, and the last point ends the game as a win for the defending
        // player.
        State.ReducePoints(0, 1);
        Assert.Equal("2", Text("GameManager/AmbushStates/Indicator0"));
        State.ReducePoints(1, 219);
        Assert.Equal("1", Text("GameManager/AmbushStates/Indicator1"));
        State.ReducePoints(1, 1);
        Assert.True(Obj("GameManager/VictoryStuff").activeSelf);
        // SCENE_INDEX 3 gives AMBUSH_MAP_INDEX 4, one above, as 5 gave 6 in the flag test.
        Assert.Equal(4, PlayerPrefs.GetInt("AMBUSH_MAP_INDEX"));
    }
}
