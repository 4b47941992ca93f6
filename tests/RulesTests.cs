/*
 * Checks small rule helpers and the object pool: zombie difficulty labels by count, team id names
 * and colours, and how PoolManager caps and recycles objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests : HostTest
{
    /// <summary>
    /// Each count is the top of its band, so 10 still reads "No challenge" and 11 already reads
    /// "Very easy".
    /// </summary>
    [Theory]
    [InlineData(10, "No challenge")]
    [InlineData(11, "Very easy")]
    [InlineData(45, "Normal")]
    [InlineData(80, "Very hard")]
    [InlineData(99, "Insane")]
    [InlineData(100, "Impossible")]
    public void ZombieDifficultyThresholdsIncludeTheirUpperBound(int count, string label)
    {
        Start(("ZOMBIE_COUNT", count));
        Assert.Equal(label, HelperFunctions.GetZombieDifficulty());
    }

    [Fact]
    public void TeamNamesAndColoursFallBackToYellow()
    {
        // Ids 0 to 3 have their own names, while 4 and -1 both fall back to "Yellow".
        Assert.Equal(new[] {"Black", "Green", "Red", "Blue", "Yellow", "Yellow"},
            new[] {0, 1, 2, 3, 4, -1}.Select(HelperFunctions.TeamIdToString));
        Assert.Equal(HelperFunctions.TeamIdToColor(4), HelperFunctions.TeamIdToColor(7));
        Assert.NotEqual(HelperFunctions.TeamIdToColor(0), HelperFunctions.TeamIdToColor(1));
    }

    [Fact]
    public void PoolHandsOutUpToItsLimitThenReusesDisabledObjects()
    {
        Start();
        var pool = new GameObject("Pool").AddComponent<PoolManager>();
        var prefab = Engine.MakeAsset(new GameObject("Effect"));
        // With a limit of 2 the third request gets null, and a deactivated object is handed back
        // and moved to the requested position.
        pool.AddPoolObject(prefab, 2);
        var first = pool.GetPoolObject(prefab, Vector3.one, Quaternion.identity);
        Assert.NotNull(pool.GetPoolObject(prefab, Vector3.zero, Quaternion.identity));
        Assert.Null(pool.GetPoolObject(prefab, Vector3.zero, Quaternion.identity));
        first.SetActive(false);
        Assert.Same(first, pool.GetPoolObject(prefab, Vector3.up, Quaternion.identity));
        Assert.Equal(Vector3.up, first.transform.position);

        pool.AddInstantiatedPoolObject(Engine.MakeAsset(new GameObject("Marker")), 3);
        var markers = 0;
        while (pool.GetInstantiatedPoolObject(pool.POOL.Keys.Last(), Vector3.zero, Quaternion.identity)) markers++;
        Assert.Equal(3, markers);
    }
}
