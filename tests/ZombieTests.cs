/*
 * Plays the horde game mode end to end: start-up spawning, zombie movement and attacks, damage,
 * kills and waves, supply boxes, the tutorial and game over. Every test starts through Horde or
 * Start, steps time with Run, then reads scene objects and PlayerPrefs. The static properties
 * re-query the scene on each use, so they see objects spawned or destroyed in between.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

public class ZombieTests : HostTest
{
    private static GameStateManager State => GameManagerScript.GetGameStateManager();
    private static playercontroller Player => State.Playercontroller;
    private static ZombieScript[] Zombies => Object.FindObjectsOfType<ZombieScript>();
    private static int Count(string tag) => GameObject.FindGameObjectsWithTag(tag).Length;
    /// <summary>
    /// Reads the private health field by reflection, because the tests compare exact values after
    /// hits.
    /// </summary>
    private static float Health(ZombieScript z) => (float) typeof(ZombieScript).GetField("health", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(z);

    private void Horde(params (string key, object value)[] prefs)
    {
        // GameMode 1 is appended to every horde test's prefs, then scene 1 is loaded and one frame
        // is run.
        Start(prefs.Append(("GameMode", (object) 1)).ToArray());
        Run("scene 1", "frames 1");
    }

    [Fact]
    public void StartSpawnsThePlayerWithColtAndShovelSevenZombiesAndTenAllies()
    {
        Horde(("PRIMARY_WEAPON", 5));
        Assert.True(Obj("GameManager/ZombieStartTransition").activeSelf);
        Assert.Equal(("0", "0"), (Text("GameManager/ZombieStates/KillCount"), Text("GameManager/ZombieStates/Wave")));
        Assert.False(Obj("WeaponSelection").activeSelf);
        // The requested primary weapon 5 is expected to be replaced by 1, with secondary 0, once
        // the mode starts.
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("PRIMARY_WEAPON"), PlayerPrefs.GetInt("SECONDARY_WEAPON")));
        Assert.Equal("ZombieTarget", Player.tag);
        // Eleven targets are the player plus ten allies; with ZOMBIE_TEAM_SPAWN 0 only the player
        // is left, as the last assert checks.
        Assert.Equal(11, Count("ZombieTarget"));
        Run("wait 2.1");
        Assert.Equal(7, Zombies.Length);
        Assert.True(Obj("Player(Clone)/Controller/MainCamera/Weapons/Colt").activeSelf);
        Run("wait 0.8");
        Assert.True(Obj("GameManager/ZombieStates").activeSelf);
        Horde(("ZOMBIE_TEAM_SPAWN", 0));
        Assert.Equal(1, Count("ZombieTarget"));
    }

    [Fact]
    public void ZombiesWalkToATargetAndTheirAttackHurtsThePlayerAndAllies()
    {
        Horde(("ZOMBIE_TEAM_SPAWN", 0));
        Run("wait 2.1");
        // Only the first zombie is kept, so the player's health loss can be traced to it alone.
        foreach (var z in Zombies.Skip(1)) Object.Destroy(z.gameObject);
        var zombie = Zombies[0];
        zombie.transform.position = Player.transform.position + new Vector3(0, 0, 8);
        Run("wait 4");
        // Passes either while the agent still has a path or once the zombie is already within 1.5
        // units.
        Assert.True(zombie.GetComponent<NavMeshAgent>().hasPath || Vector3.Distance(zombie.transform.position, Player.transform.position) < 1.5f);
        Run("wait 4");
        Assert.InRange(Vector3.Distance(zombie.transform.position, Player.transform.position), 0, 1.5f);
        Assert.Equal(60, Player.health);
        Assert.Equal("60", Text("GameManager/PlayerStates/Health0"));

        PlayerPrefs.SetInt("ZOMBIE_TEAM_SPAWN", 1);
        State.SpawnAiZombieNow(2);
        Run("frames 1");
        // Allies are the ZombieTarget objects carrying a HealthScript; First skips any object
        // without one.
        var ally = GameObject.FindGameObjectsWithTag("ZombieTarget").Select(g => g.GetComponent<TacticalAI.HealthScript>()).First(h => h);
        zombie.transform.position = ally.transform.position + new Vector3(0, 0, 0.3f);
        Run("frames 2");
        // Two frames at 0.3 units from the zombie leave the ally at 99.6, compared to three
        // decimals.
        Assert.Equal(99.6f, ally.health, 3);
    }

    [Fact]
    public void KillsCountWavesAndBringReplacements()
    {
        Horde(("ZOMBIE_TEAM_SPAWN", 0), ("ZOMBIE_COUNT", 10));
        Run("wait 4");
        var zombie = Zombies[0];
        zombie.transform.Find("Head").SendMessage("Damage", 0.34f);
        // A head hit is expected to count three times, so 0.34 leaves 1 - 1.02 = -0.02.
        Assert.Equal(1f - 0.34f * 3, Health(zombie), 3);
        zombie.transform.Find("Head").SendMessage("Damage", 1f);
        Run("wait 0.5");
        // A killing blow can leave the zombie crawling instead of dead; if its script is still
        // enabled, a hit of 10 finishes it.
        var crawled = zombie.enabled;
        if (crawled)
        {
            zombie.Damage(10);
            Run("wait 0.5");
        }

        Assert.Equal("1", Text("GameManager/ZombieStates/KillCount"));
        Assert.Null(zombie.GetComponent<TacticalAI.TargetScript>());
        Assert.False(zombie.marker.activeSelf);
        Run("wait 2");
        // With ZOMBIE_COUNT 10, eight zombies are expected active after the kill, and nine more
        // kills raise that to 8 + 17 = 25.
        Assert.Equal(8, Zombies.Count(z => z.enabled));
        for (var i = 1; i < 10; i++) State.ZombieKilled();
        Run("wait 2");
        Assert.Equal(8 + 17, Zombies.Count(z => z.enabled));
        for (var i = 10; i < 50; i++) State.ZombieKilled();
        Assert.Equal("1", Text("GameManager/ZombieStates/Wave"));
        Assert.Equal("# 1", Text("GameManager/WavePassed"));
        Assert.True(Obj("GameManager/WavePassed").activeSelf);
        Run("wait 3");
        var newcomer = Zombies.Last();
        // A zombie spawned after wave 1 starts with 1.125 health instead of the 1 seen earlier.
        Assert.Equal(1.125f, Health(newcomer), 3);
        Run("wait 16");
        // After 16 more seconds the killed zombie's object has been destroyed, so Unity's null
        // check reads false.
        Assert.False(zombie);
    }

    [Fact]
    public void DamageSlowsRunnersAndStartsStandingZombiesRunning()
    {
        Horde(("ZOMBIE_TEAM_SPAWN", 0));
        Run("wait 2.1");
        var zombie = Zombies[0];
        var agent = zombie.GetComponent<NavMeshAgent>();
        // Speed 6 drops to 4.6 on a hit, speed 0 jumps to 4.6 with SpeedIndex 2, and speed 1.5 is
        // left as it is.
        agent.speed = 6f;
        zombie.Damage(0.1f);
        Assert.Equal(4.6f, agent.speed);
        agent.speed = 0f;
        zombie.Damage(0.1f);
        Assert.Equal(4.6f, agent.speed);
        Assert.Equal(2, zombie.GetComponent<Animator>().GetInteger("SpeedIndex"));
        agent.speed = 1.5f;
        zombie.Damage(0.1f);
        Assert.Equal(1.5f, agent.speed);
    }

    [Fact]
    public void AZombieThatCrawlsOnLivesUntilKilledAgainAndKeepsCrawlingWhenHit()
    {
        Horde(("ZOMBIE_TEAM_SPAWN", 0));
        Run("wait 6");
        ZombieScript crawler = null;
        // Up to 40 tries: hit a moving, living zombie for 10 and keep it if its animator
        // controller was swapped to crawlAnimator.
        for (var i = 0; i < 40 && !crawler; i++)
        {
            var zombie = Zombies.First(z => z.enabled && Health(z) > 0 && z.GetComponent<NavMeshAgent>().hasPath);
            zombie.Damage(10);
            Run("wait 0.3");
            if (zombie.GetComponent<Animator>().runtimeAnimatorController == zombie.crawlAnimator) crawler = zombie;
        }

        var kills = Text("GameManager/ZombieStates/KillCount");
        // The crawler must still exist 16 seconds later, so it survives until it is hit again.
        Run("wait 16");
        Assert.True(crawler);
        var agent = crawler.GetComponent<NavMeshAgent>();
        agent.speed = 0;
        crawler.Damage(0.1f);
        // A stopped crawler restarts at 1.5 with SpeedIndex 1, not at the 4.6 of a standing
        // zombie.
        Assert.Equal((1.5f, 1), (agent.speed, crawler.GetComponent<Animator>().GetInteger("SpeedIndex")));
        crawler.Damage(10);
        Run("wait 0.5");
        Assert.Equal(int.Parse(kills) + 1, int.Parse(Text("GameManager/ZombieStates/KillCount")));
        Assert.False(crawler.enabled);
    }

    [Fact]
    public void AmmoBoxRearmsThePlayerAndReviveBoxTopsUpAllies()
    {
        Horde();
        // Five allies are removed so the revive box has gaps to fill; afterwards ten targets are
        // expected.
        foreach (var ally in GameObject.FindGameObjectsWithTag("ZombieTarget").Where(g => g.GetComponent<TacticalAI.HealthScript>()).Take(5))
            Object.Destroy(ally);
        var ammo = GameObject.FindGameObjectWithTag("AmmoBox");
        Assert.Single(GameObject.FindGameObjectsWithTag("AmmoBox"));
        Player.transform.position = ammo.transform.position - new Vector3(0, 0.5f, 0);
        Run("frames 2");
        Assert.True(Obj(ammo.name + "/Text").activeSelf);
        var old = Player;
        Run("hold Interact", "frames 2", "release Interact");
        Assert.False(ammo.activeSelf);
        var other = GameObject.FindGameObjectWithTag("AmmoBox");
        Assert.NotSame(ammo, other);
        Assert.NotEqual(PlayerPrefs.GetInt("PRIMARY_WEAPON"), PlayerPrefs.GetInt("SECONDARY_WEAPON"));
        // Interacting replaces the player object: the old one is destroyed and the new one stands
        // where it stood, with differing primary and secondary weapons.
        Assert.False(old);
        Assert.Equal(ammo.transform.position - new Vector3(0, 0.5f, 0), Player.transform.position);
        Assert.NotNull(Obj("ResupplyEffect(Clone)"));
        Assert.True(Obj("GameManager/AmmoResupply").activeSelf);

        var revive = GameObject.FindGameObjectWithTag("ReviveBox");
        Player.transform.position = revive.transform.position - new Vector3(0, 0.5f, 0);
        Run("frames 2", "hold Interact", "frames 2", "release Interact");
        Assert.Equal(10, Count("ZombieTarget"));
        Assert.True(Obj("GameManager/PlayerResupply").activeSelf);
    }

    [Fact]
    public void TutorialPopUpsShowOneByOneFromNineSeconds()
    {
        Start(("GameMode", 1));
        Run("scene 21", "wait 8.9");
        // Skip(1) drops the TutorialPopUps transform itself, which GetComponentsInChildren
        // includes; the three children stay hidden until about nine seconds, then show one at a
        // time, five seconds apart.
        Assert.All(Obj("TutorialPopUps").GetComponentsInChildren<Transform>(true).Skip(1), t => Assert.False(t.gameObject.activeSelf));
        Run("wait 0.2");
        Assert.Equal(new[] {true, false, false}, Obj("TutorialPopUps").GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.gameObject.activeSelf));
        Run("wait 5");
        Assert.Equal(new[] {false, true, false}, Obj("TutorialPopUps").GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.gameObject.activeSelf));
    }

    [Fact]
    public void ThePlayersDeathEndsTheGameWithTheZombieScores()
    {
        Horde(("ZOMBIE_TEAM_SPAWN", 0), ("p_ZK", 5));
        Run("wait 2");
        State.ZombieKilled();
        State.ZombieKilled();
        // Space is pressed after the 6.2-second wait, before the Game Over text is checked.
        Run("send GameManager KillPlayer", "wait 6.2", "press Space", "frames 1");
        Assert.Equal("Game Over!", Text("GameManager/GameOverTransition/GameOverText"));
        Run("wait 3.1");
        Assert.Equal("MatchOverScene", SceneManager.GetActiveScene().name);
        // p_ZK started at 5, so two kills raise it to 7, while ZKillS holds this match's 2.
        Assert.Equal((2, 7), (PlayerPrefs.GetInt("ZKillS"), PlayerPrefs.GetInt("p_ZK")));
        Assert.True(Obj("Canvas/Result/ZombieScores").activeSelf);
        Assert.Equal("2", Text("Canvas/Result/ZombieScores/Killed"));
        Assert.Equal("Difficulty: Normal", Text("Canvas/Result/ZombieScores/Difficulty"));
    }
}
