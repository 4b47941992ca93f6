/*
 * Tests the performance tester scene reached from the main menu. Both teams spawn together and
 * refill lost soldiers, the labels show the stored settings and the frame rate, and the sliders
 * store settings that later visits read. Soldiers counts soldiers by the team ID on their
 * TargetScript.
 */
using System.Linq;
using TacticalAI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PerformanceTests : HostTest
{
    /// <summary>
    /// Soldiers with no TargetScript give a null team and are not counted.
    /// </summary>
    private static int Soldiers(int team) => Object.FindObjectsOfType<HealthScript>().Count(h => h.GetComponent<TargetScript>()?.myTeamID == team);

    private void Tester(params (string key, object value)[] prefs)
    {
        Start(prefs.Append(("AI_COUNT_PER_TEAM", (object) 4)).ToArray());
        Run("press Space", "wait 3", "send MenuManager PerformanceTester", "wait 0.3");
        Assert.Equal("PerformanceTester", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BothTeamsSpawnAtOnceAndTheDeadAreReplacedUpToTheSetSize()
    {
        Tester();
        Run("wait 5.2");
        // With four per team, team 0 shows three soldiers and team 1 four after 5.2 s.
        Assert.Equal((3, 4), (Soldiers(0), Soldiers(1)));
        var enemy = Object.FindObjectsOfType<HealthScript>().First(h => h.GetComponent<TargetScript>().myTeamID == 1);
        enemy.Damage(200);
        Run("frames 1");
        Assert.Equal(3, Soldiers(1));
        // A kill here leaves the team points label empty.
        Assert.Equal("", Text("GameManager/GameStates/Points1"));
        Run("wait 5.2");
        Assert.Equal(4, Soldiers(1));
        // A manual spawn raises team 1 to five, and a second one leaves it at five.
        Timing(() => GameManagerScript.GetGameStateManager().SpawnAi(1));
        Run("wait 5.2");
        Assert.Equal(5, Soldiers(1));
        Timing(() => GameManagerScript.GetGameStateManager().SpawnAi(1));
        Run("wait 5.2");
        Assert.Equal(5, Soldiers(1));
    }

    /// <summary>
    /// Runs the spawn coroutine on MEC's scheduler.
    /// </summary>
    private static void Timing(System.Func<System.Collections.Generic.IEnumerator<float>> routine) => MEC.Timing.RunCoroutine(routine());

    [Fact]
    public void TextsShowTheStoredValuesAndTheFrameRate()
    {
        Tester(("AI_CYCLE_TIME", 0.25f));
        // The count label shows both teams together: 2 * 4 = 8.
        Assert.Equal(("AI count: 8", "AI cycle: 0.25"), (Text("Canvas/AiCount"), Text("Canvas/AiCycle")));
        Run("wait 2.1");
        Assert.Equal("FPS: 50", Text("Canvas/Fps"));
    }

    [Fact]
    public void SlidersStoreSpawnApplyRestoreAndBackUp()
    {
        Tester();
        Run("wait 5.2", "slider Canvas/AiCountSlider 12", "slider Canvas/AiCycleSlider 0.333", "send PerformanceTester SetIndicators");
        // A count slider at 12 stores 6 per team. A cycle slider at 0.333 shows and stores 0.33.
        Assert.Equal(("AI count: 12", "AI cycle: 0.33"), (Text("Canvas/AiCount"), Text("Canvas/AiCycle")));
        Assert.Equal((6, 0.33f), (PlayerPrefs.GetInt("AI_COUNT_PER_TEAM"), PlayerPrefs.GetFloat("AI_CYCLE_TIME")));
        Run("wait 5.2");
        Assert.Equal((5, 6), (Soldiers(0), Soldiers(1)));
        Run("send PerformanceTester RestoreDefaults");
        // The restored defaults are 36 and 0.4.
        Assert.Equal(("AI count: 36", "AI cycle: 0.4"), (Text("Canvas/AiCount"), Text("Canvas/AiCycle")));
        Run("slider Canvas/AiCountSlider 10", "send PerformanceTester SetIndicators", "scene MainMenu");
        // Leaving after the restore stores 4 as the team size, not the 5 that a slider at 10 would
        // give.
        Assert.Equal((4, 0.4f), (PlayerPrefs.GetInt("AI_COUNT_PER_TEAM"), PlayerPrefs.GetFloat("AI_CYCLE_TIME")));
        Run("send MenuManager PerformanceTester", "wait 0.3", "slider Canvas/AiCountSlider 10", "send PerformanceTester ApplyCurrentSettings",
            "scene MainMenu");
        // ApplyCurrentSettings stores half the slider value, so 10 gives 5.
        Assert.Equal(5, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM"));
    }

    [Fact]
    public void BackToTheMenuGoesThroughTheLoadingMenu()
    {
        Tester();
        Run("send PerformanceTester ToMainMenu", "frames 1");
        // The way back passes through LoadingMenu and reaches MainMenu within 1.5 s.
        Assert.Equal("LoadingMenu", SceneManager.GetActiveScene().name);
        Run("wait 1.5");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }
}
