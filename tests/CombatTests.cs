/*
 * Plays the first-person player through scripted input in a battle with one soldier a side:
 * movement and mouse look, rifle fire, aiming, reloading, grenades, melee and the shovel, weapon
 * switching, and death with respawn. InSight moves a scene object onto the camera's line of sight
 * so a straight shot or swing meets it. Results are read from the Kar98 component, the HUD text
 * under GameManager/PlayerStates, health fields and the trace log.
 */
using System.Linq;
using TacticalAI;
using UnityEngine;
using Xunit;

public class CombatTests : HostTest
{
    private const string Cam = "Player(Clone)/Controller/MainCamera";
    private static playercontroller Player => GameManagerScript.GetGameStateManager().Playercontroller;
    private static Kar98 Rifle => Obj(Cam + "/Weapons/Kar98").GetComponent<Kar98>();
    /// <summary>
    /// HUD labels end in 0, e.g. Hud("ClipAmmo") reads GameManager/PlayerStates/ClipAmmo0.
    /// </summary>
    private static string Hud(string name) => Text("GameManager/PlayerStates/" + name + "0");
    private static raycastfire Firer => Obj(Cam + "/RayFirer").GetComponent<raycastfire>();

    /// Spawned with the Kar98 and the Colt, the ready animation over, one soldier a side.
    private void Ready(params (string key, object value)[] prefs)
    {
        Spawn(prefs.Append(("AI_COUNT_PER_TEAM", (object) 1)).ToArray());
        Run("wait 1");
    }

    /// Puts the object where the player's camera looks, that far away.
    private static GameObject InSight(string path, float distance)
    {
        var cam = Obj(Cam).transform;
        var go = Obj(path);
        go.transform.position = cam.position + cam.forward * distance;
        return go;
    }

    [Fact]
    public void MovingRunningPushingAndMouseLook()
    {
        Ready(("MOUSE_SENSITIVITY", 200), ("MOUSE_SMOOTHING", 0), ("INVERT_MOUSE", 1));
        var body = Player.transform;
        var start = body.position;
        Run("axis Vertical 1", "wait 1", "axis Vertical 0");
        // One second of forward input moves the body 4 units, checked to one decimal place.
        Assert.Equal(4f, Vector3.Distance(start, body.position), 1);
        Run("hold Run", "frames 2");
        Assert.True(Player.running);
        // Fire1 while running does not shoot: the clip stays at 20.
        Run("press Fire1", "release Run");
        Assert.Equal(20, Rifle.currentammo);
        var yaw = body.eulerAngles.y;
        Run("axis Mouse X 1", "frames 10", "axis Mouse X 0", "axis Mouse Y 1", "frames 5", "axis Mouse Y 0");
        // At sensitivity 200 with no smoothing, Mouse X 1 for 10 frames turns 60 degrees, 6 a
        // frame, wrapped by Repeat into 0 to 360; Mouse Y 1 for 5 frames gives a camera pitch of
        // 30 with INVERT_MOUSE set.
        Assert.Equal(Mathf.Repeat(yaw + 60, 360), body.eulerAngles.y, 1);
        Assert.Equal(30, Obj(Cam).transform.localEulerAngles.x, 1);
        var crate = Obj("Crate");
        // The crate is set 1.5 units ahead and 0.5 up; walking into it must push it farther than
        // 1.5 away.
        crate.transform.position = body.position + body.forward * 1.5f + Vector3.up * 0.5f;
        Run("axis Vertical 1", "wait 0.5", "axis Vertical 0", "wait 0.5");
        Assert.True(Vector3.Distance(body.position, crate.transform.position) > 1.5f);
    }

    [Fact]
    public void RifleFiresHitsAndCyclesTheBolt()
    {
        Ready();
        Run("wait 4");
        var enemy = Object.FindObjectsOfType<HealthScript>().First(h => h.GetComponent<TargetScript>().myTeamID == 1);
        // The enemy is put 10 units along the view and 1 lower, and spread 0 sends the shot
        // straight at it.
        enemy.transform.position = Obj(Cam).transform.position + Obj(Cam).transform.forward * 10 - Vector3.up;
        Rifle.spreadNormal = 0;
        Run("trace on", "press Fire1");
        Assert.Equal(19, Rifle.currentammo);
        Assert.True(Obj(Cam + "/Weapons/Kar98/muzzle").activeSelf);
        Assert.True(Obj(Cam + "/Weapons/Kar98/FireAudio").GetComponent<AudioSource>().isPlaying);
        // One rifle hit leaves the enemy at 50.
        Assert.Equal(50, enemy.health);
        Run("wait 0.5");
        Assert.Contains("animation Kar98: boltaction", Log.ToString());
        Assert.False(Obj(Cam + "/Weapons/Kar98/muzzle").activeSelf);
        Assert.NotNull(Obj("Shell(Clone)"));
        Assert.Equal("19", Hud("ClipAmmo"));

        var barrel = InSight("Barrel", 5);
        // Two more shots a second apart, the first 0.5 s after the move, must destroy the barrel
        // and spawn an explosion.
        Run("wait 0.5", "press Fire1", "wait 1", "press Fire1", "wait 1");
        Assert.Null(Obj("Barrel"));
        Assert.NotNull(Obj("Explosion(Clone)"));
        var crate = InSight("Crate", 5);
        Run("press Fire1", "frames 1");
        // The crate at 5 units is hit on the next frame and moves.
        Assert.True(crate.GetComponent<Rigidbody>().velocity.magnitude > 0);
    }

    [Fact]
    public void AimingNarrowsTheViewAndHidesTheCrosshair()
    {
        Ready();
        Assert.True(Obj("GameManager/PlayerStates/AIM").activeSelf);
        Run("hold Aim", "wait 3");
        // Holding Aim narrows the view to 45 and sets the rifle's inaccuracy to spreadAim, which
        // the next shot hands to the RayFirer; releasing returns to 65 and spreadNormal.
        Assert.Equal(45, Obj(Cam).GetComponent<Camera>().fieldOfView, 0);
        Assert.Equal(Rifle.spreadAim, Rifle.inaccuracy);
        Assert.False(Obj("GameManager/PlayerStates/AIM").activeSelf);
        Run("press Fire1");
        Assert.Equal(Rifle.spreadAim, Firer.inaccuracy);
        Run("release Aim", "wait 3");
        Assert.Equal(65, Obj(Cam).GetComponent<Camera>().fieldOfView, 0);
        Run("press Fire1");
        Assert.Equal(Rifle.spreadNormal, Firer.inaccuracy);
    }

    [Theory]
    [InlineData(5, 200, 20, 185)]
    [InlineData(0, 50, 20, 30)]
    [InlineData(0, 8, 8, 0)]
    [InlineData(5, 3, 8, 0)]
    public void ReloadTopsUpRoundByRoundOrLoadsAFullClip(int loaded, int reserve, int after, int left)
    {
        Ready();
        // Each row gives clip, reserve, and the expected clip and reserve after 12 s, with a clip
        // of 20: 5 plus 15 from 200 leaves 185; 0 plus 20 from 50 leaves 30; 0 plus 8 empties a
        // reserve of 8; 5 plus 3 empties a reserve of 3, giving 8.
        Rifle.currentammo = loaded;
        Rifle.ammo = reserve;
        Run("press Reload", "wait 12");
        Assert.Equal((after, left), (Rifle.currentammo, Rifle.ammo));
        Assert.Equal(after.ToString(), Hud("ClipAmmo"));
        Assert.Equal(left.ToString(), Hud("MaxAmmo"));
    }

    [Fact]
    public void NoRoundsLeftPlaysTheEmptyClick()
    {
        Ready();
        Rifle.currentammo = 0;
        Rifle.ammo = 0;
        Run("trace on", "press Fire1");
        // With clip and reserve both at 0, Fire1 only plays the Empty sound once.
        Assert.Contains("sound Audio: Empty (one shot)", Log.ToString());
        Assert.Equal(0, Rifle.currentammo);
    }

    [Fact]
    public void GrenadesNeedOneLeftAndASecondBetweenThrows()
    {
        Ready();
        Run("hold ThrowGrenade", "wait 0.5");
        // Half a second of holding throws one grenade, leaving 2 on the HUD; 3.5 s in all throws
        // the three.
        Assert.Equal("2", Hud("Grenades"));
        Assert.True(Obj(Cam + "/GrenadeThrower").activeSelf);
        Run("wait 3", "release ThrowGrenade");
        Assert.Equal("0", Hud("Grenades"));
        Assert.Equal(3, Engine.SceneObjects().Count(g => g.name == "Grenade(Clone)"));
        // With none left, holding again throws nothing.
        Run("wait 2", "hold ThrowGrenade", "wait 2", "release ThrowGrenade");
        // The three have exploded by now; a fourth would still be on its fuse.
        Assert.Null(Obj("Grenade(Clone)"));
    }

    [Fact]
    public void AGrenadeThrownAtASoldierLandsBesideHimAndKillsHimAfterItsFuse()
    {
        Ready();
        Run("wait 3");
        var enemy = Object.FindObjectsOfType<HealthScript>().First(h => h.GetComponent<TargetScript>().myTeamID == 1);
        var body = Player.transform;
        var to = enemy.transform.position - body.position;
        var turn = Mathf.DeltaAngle(body.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg);
        // Turns toward the soldier, runs to about 8 units short of him at 7 units a second, then
        // pitches down with Mouse Y −0.21 for 10 frames before throwing.
        Run(System.FormattableString.Invariant($"axis Mouse X {turn / 30}"), "frames 10", "axis Mouse X 0", "frames 10", "hold Run", "axis Vertical 1",
            System.FormattableString.Invariant($"wait {(to.magnitude - 8) / 7}"), "axis Vertical 0", "release Run", "axis Mouse Y -0.21", "frames 10", "axis Mouse Y 0", "frames 10");
        var points = int.Parse(Text("GameManager/GameStates/Points1"));
        Run("press ThrowGrenade", "wait 1");
        var landed = Obj("Grenade(Clone)").transform.position;
        Run("wait 2.5");
        // The grenade has settled within 1 s and stays put 2.5 s more without hurting the soldier;
        // within the following second it explodes, kills him, takes one point off team 1 and
        // leaves the player at 100.
        Assert.Equal(landed, Obj("Grenade(Clone)").transform.position);
        Assert.Equal(100, enemy.health);
        Run("wait 1");
        Assert.True(enemy.health <= 0);
        Assert.Equal((points - 1).ToString(), Text("GameManager/GameStates/Points1"));
        Assert.NotNull(Obj("Explosion(Clone)"));
        Assert.Null(Obj("Grenade(Clone)"));
        Assert.Equal("100", Hud("Health"));
    }

    [Fact]
    public void MeleeAndTheShovelHitWithinTwoUnits()
    {
        Ready();
        var barrel = InSight("Barrel", 1.5f).GetComponent<ExplosiveBarrelScript>();
        // A melee strike kills a barrel 1.5 units ahead within one frame.
        Run("press Melee", "frames 1");
        Assert.True(Obj(Cam + "/MeleeWeapon").activeSelf);
        Assert.Equal(0, barrel.health);
        Rifle.currentammo = 17;
        // Reload on a clip of 17 is pressed two frames before Switch; a second later the Kar98 is
        // still drawn.
        Run("wait 1", "press Reload", "frames 2", "press Switch", "wait 1");
        Assert.True(Obj(Cam + "/Weapons/Kar98").activeSelf);
        // After the reload Switch brings the Colt, whose reserve reads 200; back on the Kar98 the
        // clip shows 20 and the reserve 197, the 3 rounds from 17 to 20.
        Run("wait 3", "press Switch", "wait 1");
        Assert.True(Obj(Cam + "/Weapons/Colt").activeSelf);
        Assert.False(Obj(Cam + "/Weapons/Kar98").activeSelf);
        Assert.Equal("200", Hud("MaxAmmo"));
        Run("press Switch", "wait 1.5");
        Assert.True(Obj(Cam + "/Weapons/Kar98").activeSelf);
        Assert.Equal(("20", "197"), (Hud("ClipAmmo"), Hud("MaxAmmo")));
    }

    [Fact]
    public void TheShovelSwingsAndHitsAfterAThirdOfASecond()
    {
        Ready();
        // Owning slot 0 and not slot 1 makes Switch bring up the shovel, which shows a dash for
        // reserve.
        Player.GetComponent<weaponselector>().HaveWeapons[0] = true;
        Player.GetComponent<weaponselector>().HaveWeapons[1] = false;
        Run("press Switch", "wait 1.5");
        Assert.Equal("-", Hud("MaxAmmo"));
        var barrel = InSight("Barrel", 1.5f).GetComponent<ExplosiveBarrelScript>();
        // The swing lands between 0.2 and 0.4 s after Fire1: the barrel reads 50, then 0.
        Run("press Fire1", "wait 0.2");
        Assert.Equal(50, barrel.health);
        Run("wait 0.2");
        Assert.Equal(0, barrel.health);
        InSight("Barrel", 3);
        Run("wait 1", "press Fire1", "wait 0.5");
        Assert.Equal(0, barrel.health);
        Run("wait 1", "press Switch", "wait 1.5");
        // Switching back brings the Kar98 with its full 20 and 200.
        Assert.Equal(("20", "200"), (Hud("ClipAmmo"), Hud("MaxAmmo")));
    }

    [Fact]
    public void DeathLeavesTheBodyCostsFivePointsAndRespawnBringsThePlayerBack()
    {
        Ready();
        // 30 damage shows 70 on the HUD.
        Player.Damage(30);
        Assert.Equal("70", Hud("Health"));
        var river = Obj("River").transform.position;
        // Standing on the river's ground point kills the player within 2 frames; the body appears
        // on that spot and team 0's points drop to 17.
        Player.transform.position = new Vector3(river.x, 0, river.z);
        Run("trace on", "frames 2");
        Assert.Null(Obj("Player(Clone)"));
        var body = Obj("DeadPlayerGermany(Clone)");
        Assert.InRange(Vector3.Distance(new Vector3(river.x, 0, river.z), body.transform.position), 0, 0.01f);
        Assert.Contains("sound DeadPlayerGermany(Clone): MaleDeath1 (one shot)", Log.ToString());
        Assert.Equal("17", Text("GameManager/GameStates/Points0"));
        Run("wait 4.1");
        // The circle transition shows after 4.1 s and the respawn message 2 s later; Space then
        // removes the body and opens weapon selection.
        Assert.True(Obj("GameManager/CircleTransition").activeSelf);
        Run("wait 2");
        Assert.True(Obj("GameManager/RespawnMessage").activeSelf);
        Run("press Space", "frames 1");
        Assert.Null(Obj("DeadPlayerGermany(Clone)"));
        Assert.True(Obj("WeaponSelection").activeSelf);
        Run("point WeaponSelection/SelectionStuff/RespawnButton", "frames 1", "click 0", "wait 1.1");
        Assert.True(Obj(Cam + "/Weapons/Kar98").activeSelf);
        Assert.Equal("100", Hud("Health"));
    }

    [Fact]
    public void TheDeathCameraEndsWithTheBattleItBelongsTo()
    {
        Ready();
        // Dies, leaves through MainMenu and loads Map2 from the menu; in the new map neither the
        // circle transition nor the respawn message may be active, and no NullReferenceException
        // may reach the log.
        Run("send GameManager KillPlayer", "send GameManager MainMenu", "frames 2", "press Space", "wait 1.3",
            "send MenuManager SetLevelId 2", "send MenuManager LoadLevel", "wait 5");
        Assert.Equal("Map2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.False(Obj("GameManager/CircleTransition").activeSelf);
        Assert.False(Obj("GameManager/RespawnMessage").activeSelf);
        Assert.DoesNotContain("NullReferenceException", Log.ToString());
    }
}
