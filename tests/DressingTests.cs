/*
 * Checks scene dressing by starting scene 1 under chosen seeds and settings. It covers rain from
 * the clouds and the player's rain emitter, the banners and random props that are kept, and the
 * objects removed by detail settings or game mode. Seeds are looped so that both random outcomes
 * are seen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DressingTests : HostTest
{
    [Fact]
    public void CloudsStartRainAtTheirLevelAndThePlayersRainFollows()
    {
        var levels = new System.Collections.Generic.HashSet<int>();
        // Stops as soon as both a dry start and a rainy start have been seen, trying at most 39
        // seeds.
        for (var seed = 1; seed < 40 && levels.Count < 2; seed++)
        {
            Start(null, seed);
            Run("scene 1", "trace on", "frames 2", "trace off");
            var rain = PlayerPrefs.GetInt("Rain");
            levels.Add(rain > 0 ? 1 : 0);
            var children = Obj("Clouds").GetComponentsInChildren<ParticleSystem>(true);
            // Only the particle child numbered rain is active, counting from 1, so rain 0 leaves
            // all seven off.
            Assert.Equal(Enumerable.Range(1, 7).Select(i => i == rain), children.Select(c => c.gameObject.activeSelf));
            // Every child apart from the seven particle ones has a mesh renderer.
            Assert.Equal(Obj("Clouds").transform.childCount - 7, Obj("Clouds").GetComponentsInChildren<MeshRenderer>().Length);
            Assert.Equal(rain > 0, Obj("Clouds").GetComponent<AudioSource>().isPlaying);
            if (rain == 0) continue;
            Assert.Equal("Rain" + rain, Obj("Clouds").GetComponent<AudioSource>().clip.name);
            Assert.Contains("sound Clouds: Thunder", Log.ToString());
            Run("wait 3", "point " + Gun("Kar98"), "frames 1", "click 0", "point " + Gun("Colt"), "frames 1", "click 0",
                "point WeaponSelection/SelectionStuff/RespawnButton", "frames 1", "click 0", "wait 1.1");
            // The player's rain rate is level * 2^level, with level = rain + 1. For example, rain
            // 2 gives 3 * 8 = 24.
            var level = rain + 1;
            Assert.Equal(level * Mathf.Pow(2, level), Obj("Player(Clone)/Controller/Rain").GetComponent<ParticleSystem>().emission.rateOverTime.constant);
        }

        Assert.Equal(2, levels.Count);
    }

    [Fact]
    public void EnableRandomlyKeepsTheTeamsChildAndOneOrNoRandomChild()
    {
        var empty = 0;
        for (var seed = 1; seed <= 12; seed++)
        {
            Start(null, seed, ("TEAM_ID", 3), ("ENEMY_ID", 4));
            Run("scene 1", "frames 2");
            // Team 3 keeps only the Resistance banner child, and enemy 4 keeps only Japan.
            Assert.Equal(new[] {"Resistance"}, Obj("TeamBanner").GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.name));
            Assert.Equal(new[] {"Japan"}, Obj("EnemyBanner").GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.name));
            // Exactly one random prop child survives, and it may be the empty one.
            var kept = Obj("RandomProps").GetComponentsInChildren<Transform>(true).Skip(1).Single();
            if (kept.name == "EmptyChild") empty++;
            Assert.Null(Obj("TeamBanner").GetComponent<EnableRandomly>());
        }

        // Between 1 and 11 empty picks out of 12 shows that both outcomes occur.
        Assert.InRange(empty, 1, 11);
    }

    [Theory]
    [InlineData("CLOUDS", "Clouds")]
    [InlineData("TERRAIN_DETAILS", "Grass")]
    [InlineData("BIRDS", "Birds")]
    [InlineData("COMIC", "ComicOutlines")]
    public void DetailsEnablerRemovesTheObjectWhenItsSettingIsOff(string setting, string path)
    {
        Start((setting, 0));
        Run("scene 1", "frames 1");
        // Setting 0 removes the object. Setting 1 keeps the object and drops its enabler
        // component.
        Assert.Null(Obj(path));
        Start((setting, 1));
        Run("scene 1", "frames 1");
        Assert.NotNull(Obj(path));
        Assert.Null(Obj(path).GetComponent<DetailsEnabler>());
    }

    [Theory]
    [InlineData(0, false, false)]
    [InlineData(1, true, false)]
    [InlineData(2, false, true)]
    public void EnableIfGameModeKeepsOnlyTheObjectsOfTheMode(int mode, bool boxes, bool flags)
    {
        Start(("GameMode", mode));
        Run("scene 1", "frames 2");
        // Mode 1 keeps one ammo box, mode 2 keeps the flags and one machine gun, and mode 0 keeps
        // neither.
        Assert.Equal(boxes, GameObject.FindGameObjectsWithTag("AmmoBox").Length == 1);
        Assert.Equal(flags, Obj("FlagA") != null);
        Assert.Equal(flags, Object.FindObjectsOfType<GermanMG42_Control>().Length == 1);
    }
}
