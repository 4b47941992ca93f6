/*
 * Runs one match. Start reads the mode flags from GameManagerScript, loads the player prefab and
 * each team's soldier prefabs from Resources, and sets each team's point pool. All spawning goes
 * through GetSpawnPosition, which picks a spawn Transform by mode (ambush, commander or
 * distance-weighted normal), while MEC coroutines add random delays before each instantiation.
 * ReducePoints, ReducePointsFlag and ZombieKilled update points, kill counters and the GUI. A team
 * reaching zero points calls GameOver, which runs its work only once, stores the result in
 * PlayerPrefs and loads the match-over scene three seconds later. Kill counters are read from
 * PlayerPrefs in Awake and written back in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MEC;
using TacticalAI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class GameStateManager : MonoBehaviour
{
    /// <summary>
    /// In normal and ambush modes, Start replaces this with every object tagged CaptureFlag, and
    /// its length sets the flag-based point totals.
    /// </summary>
    public GameObject[] startingFlags;
    /// <summary>
    /// Per-soldier base value that Start scales by AI_COUNT_PER_TEAM, e.g. 22 * 18 = 396 by
    /// default; ReducePoints also divides by it to get the GUI bar fraction.
    /// </summary>
    public int startingPoints = 22;
    /// <summary>
    /// Remaining points keyed by team id; only created outside zombie mode.
    /// </summary>
    private Dictionary<int, int> _points;

    private GameObject _player;
    /// <summary>
    /// Soldier prefab arrays keyed by team id: ids 0 to 4 in zombie mode, otherwise only the allied
    /// and hostile ids.
    /// </summary>
    private Dictionary<int, GameObject[]> _soldiers;
    /// <summary>
    /// Lets SpawnPlayer spawn the AI teams on its first call only; later calls just place the
    /// player again.
    /// </summary>
    private bool _gameStarted;
    
    /// <summary>
    /// SpawnArea objects, collected only when neither ambush nor commander mode is on, and read
    /// only by GetSpawnPositionNormal.
    /// </summary>
    private GameObject[] spawns;
    private Transform spawnsAttacker;
    private Transform spawnsDefender;

    /// <summary>
    /// Reference point for weighting normal-mode spawns; it keeps its last value after the main
    /// camera disappears.
    /// </summary>
    private Vector3 _lastCamPos;
    private int _zombiesKilled;
    public int ZombiesKilled => _zombiesKilled;
    public Vector3 LastCamPos => _lastCamPos;

    /// <summary>
    /// Once set by GameOver, ReducePoints ignores further kills and GameOver returns at once.
    /// </summary>
    private bool gameOver;
    
    
    private playercontroller _playercontroller;
    public playercontroller Playercontroller => _playercontroller;

    private GameObject[] _zombies;
    private int _zombieCount;

    /// <summary>
    /// ReducePoints raises teamKills when the allied team loses points and enemyKills otherwise; in
    /// commander mode the two Commander counters are raised instead.
    /// </summary>
    private int enemyKills;
    private int teamKills;
    
    private int enemyKillsCommander;
    private int teamKillsCommander;

    /// <summary>
    /// Starts the counters from their stored values, so SetScores later writes back running totals
    /// rather than this match alone.
    /// </summary>
    private void Awake()
    {
        _lastCamPos = Vector3.zero;
        enemyKills = PlayerPrefs.GetInt("p_EK", 0);
        teamKills = PlayerPrefs.GetInt("p_TK", 0);
        enemyKillsCommander = PlayerPrefs.GetInt("p_EK_C", 0);
        teamKillsCommander = PlayerPrefs.GetInt("p_TK_C", 0);
    }

    // Use this for initialization
    private void Start()
    {
        // Ambush and commander modes use the attacker and defender spawn areas instead.
        if (!GameManagerScript.IsAmbush && !GameManagerScript.IsCommanderMode)
        {
            spawns = GameObject.FindGameObjectsWithTag("SpawnArea");
        }

        var playerName = "Player";
        _player = Resources.Load(playerName) as GameObject;
        // Only logs; Start carries on with a null prefab.
        if (!_player)
        {
            Debug.LogError("Player was not named " + playerName + " in the resource-folder.");
        }

        _gameStarted = false;
        if (GameManagerScript.IsZombieMode)
        {
            // Zombie Mode
            var zombieName = "ZombieAI";
            _zombies = Resources.LoadAll<GameObject>(zombieName);
            if (_zombies == null || _zombies.Length == 0)
            {
                Debug.LogError("Zombies were not named " + zombieName + " in the resource-folder.");
            }

            // Clamped to at least 1, default 50; ZombieKilled uses it as the kill count up to
            // which replacement zombies are doubled.
            _zombieCount = Math.Max(1, PlayerPrefs.GetInt("ZOMBIE_COUNT", 50));
            // All five team ids are loaded because SpawnZombieTeam picks soldiers from a random
            // team id between 0 and 4.
            _soldiers = new Dictionary<int, GameObject[]>
            {
                {
                    0, LoadSoldiers(0)
                },
                {
                    1, LoadSoldiers(1)
                },
                {
                    2, LoadSoldiers(2)
                },
                {
                    3, LoadSoldiers(3)
                },
                {
                    4, LoadSoldiers(4)
                }
            };
            // Stored before SpawnZombieTeam instantiates the player.
            PlayerPrefs.SetInt("PRIMARY_WEAPON", 1);
            PlayerPrefs.SetInt("SECONDARY_WEAPON", 0);

            // Zombie mode spawns everything here in Start; the other modes wait for SpawnPlayer
            // unless performance testing is on.
            SpawnZombieTeam();
        }
        else
        {
            // Normal Mode
            startingFlags = GameObject.FindGameObjectsWithTag("CaptureFlag");
            // With the defaults this gives 22 * 18 = 396 points per team.
            startingPoints *= Math.Max(1, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18));
            var playerTeamId = GameManagerScript.AlliedTeamId;
            var aiTeamId = GameManagerScript.HostileTeamId;
            if (GameManagerScript.IsCommanderMode)
            {
                // Roughly halves the pool with a floor of 100, e.g. 396 / 2 + 1 = 199, while 4 AIs
                // per team give 88 / 2 + 1 = 45, raised to 100.
                startingPoints = Mathf.Max(100, startingPoints / 2 + 1);
            }

            // Outside ambush both teams start with the same pool.
            if (!GameManagerScript.IsAmbush)
                _points = new Dictionary<int, int>
                {
                    [playerTeamId] = startingPoints,
                    [aiTeamId] = startingPoints
                };
            else
            {
                spawnsAttacker = GameObject.FindGameObjectWithTag("SpawnAreaAttacker").transform;
                spawnsDefender = GameObject.FindGameObjectWithTag("SpawnAreaDefender").transform;
                // Multiplication runs before division, so 396 points with 3 flags gives 396 * 3 /
                // 2 = 594 without losing the odd half.
                startingPoints = startingPoints * startingFlags.Length / 2;
                // The defending side's pool is the flag count, which ReducePointsFlag drains; the
                // attacking side's pool is startingPoints, which ReducePoints drains on kills.
                _points = new Dictionary<int, int>
                {
                    [playerTeamId] = GameManagerScript.IsDefending ? startingFlags.Length : startingPoints,
                    [aiTeamId] = GameManagerScript.IsDefending ? startingPoints : startingFlags.Length
                };
            }

            _soldiers = new Dictionary<int, GameObject[]>
            {
                {
                    playerTeamId, LoadSoldiers(playerTeamId)
                },
                {
                    aiTeamId, LoadSoldiers(aiTeamId)
                }
            };

            // Performance testing spawns both teams at once without waiting for a player.
            if (GameManagerScript.IsPerformanceTesting)
            {
                SpawnTeams();
            }

            // The GUI is only set up when not performance testing.
            if (!GameManagerScript.IsPerformanceTesting)
                GameManagerScript.GetGUIManager().SetStartingPoints(startingPoints, startingFlags.Length);
        }
    }


    /// <summary>
    /// The allied team gets one soldier fewer than the hostile team, e.g. 17 against 18 by default.
    /// </summary>
    private void SpawnTeams()
    {
        var aiCount = Math.Max(1, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18));
        SpawnTeam(GameManagerScript.AlliedTeamId, aiCount - 1);
        SpawnTeam(GameManagerScript.HostileTeamId, aiCount);
    }

    /// <summary>
    /// Start leaves the attacker and defender areas unset in commander mode, so this call must come
    /// before any commander-mode spawn lookup. It gives each team the full AI count.
    /// </summary>
    public void SpawnCommandTeams()
    {
        spawnsAttacker = GameObject.FindGameObjectWithTag("SpawnAreaAttacker").transform;
        spawnsDefender = GameObject.FindGameObjectWithTag("SpawnAreaDefender").transform;
        var aiCount = Math.Max(1, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18));
        SpawnTeam(GameManagerScript.AlliedTeamId, aiCount);
        SpawnTeam(GameManagerScript.HostileTeamId, aiCount);
    }

    private void SpawnAmbushTeams()
    {
        // Each team counts at least 5. By default the total is 36, so the defending side gets 36 /
        // 10 = 3 soldiers and the attacking side 36 * 8 / 10 = 28.
        var totalSoldiers = 2 * Math.Max(5, PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18));
        var fewSoldiers = totalSoldiers / 10;
        var moreSoldiers = totalSoldiers * 8 / 10; // 80% of all soldiers for the attacking team!
        SpawnTeam(GameManagerScript.AlliedTeamId, GameManagerScript.IsDefending ? fewSoldiers : moreSoldiers);
        SpawnTeam(GameManagerScript.HostileTeamId, !GameManagerScript.IsDefending ? fewSoldiers : moreSoldiers);
    }

    /// <summary>
    /// Spawns the player, then 7 delayed zombies at hostile spawns, then 10 soldiers from random
    /// teams 0 to 4 at allied spawns, each converted by ZombieAiConverter.
    /// </summary>
    private void SpawnZombieTeam()
    {
        SpawnPlayerZombie();
        for (var i = 0; i < 7; i++)
        {
            Timing.RunCoroutine(SpawnZombieNow());
        }

        for (var i = 0; i < 10; i++)
        {
            SpawnAiZombieNow(Random.Range(0, 5));
        }
    }

    /// <summary>
    /// Each AI gets its own coroutine, so SpawnAi's random 0.5 to 5 second delays stagger their
    /// arrival.
    /// </summary>
    private void SpawnTeam(int teamId, int aiCount)
    {
        for (var i = 0; i < aiCount; i++)
        {
            Timing.RunCoroutine(SpawnAi(teamId));
        }
    }

    /// <summary>
    /// Maps a team id to its resource folder; any id outside 0 to 4 logs an error and returns null.
    /// </summary>
    private GameObject[] LoadSoldiers(int teamId)
    {
        switch (teamId)
        {
            case 0:
                return Resources.LoadAll<GameObject>("Teams/Germany");
            case 1:
                return Resources.LoadAll<GameObject>("Teams/USA");
            case 2:
                return Resources.LoadAll<GameObject>("Teams/Soviet");
            case 3:
                return Resources.LoadAll<GameObject>("Teams/Resistance");
            case 4:
                return Resources.LoadAll<GameObject>("Teams/Japan");
        }

        Debug.LogError("Team <" + teamId + "> does not exist in the resource folder");
        return null;
    }

    /// <summary>
    /// Places the player at an allied spawn facing a random yaw; only the first call also spawns
    /// the AI teams.
    /// </summary>
    public void SpawnPlayer()
    {
        var position = GetSpawnPosition(GameManagerScript.AlliedTeamId);
        var playerObject = Instantiate(_player, position.position,
            Quaternion.Euler(0, Random.Range(0f, 360f), 0));

        _playercontroller = playerObject.GetComponentInChildren<playercontroller>();

        if (_gameStarted)
        {
            return;
        }

        if (GameManagerScript.IsAmbush)
        {
            SpawnAmbushTeams();
        }
        else
        {
            SpawnTeams();
        }

        _gameStarted = true;
    }

    /// <summary>
    /// Uses the given Transform, or an allied spawn when none is passed, and keeps its rotation.
    /// The first child of the instance's root is tagged ZombieTarget.
    /// </summary>
    public void SpawnPlayerZombie(Transform spawn = null)
    {
        _gameStarted = true;

        if (!spawn) spawn = GetSpawnPosition(GameManagerScript.AlliedTeamId);

        var playerObject = Instantiate(_player, spawn.position,
            spawn.rotation);

        _playercontroller = playerObject.GetComponentInChildren<playercontroller>();

        var tagGameObject = playerObject.transform.root.GetChild(0).gameObject;
        tagGameObject.tag = "ZombieTarget";
    }

    /// <summary>
    /// After a random 0.5 to 5 second wait, performance testing skips the spawn while the team
    /// already has more than AI_COUNT_PER_TEAM targets. Otherwise it spawns unless zombie mode is
    /// on or this manager was destroyed during the wait.
    /// </summary>
    public IEnumerator<float> SpawnAi(int teamId)
    {
        yield return Timing.WaitForSeconds(Random.Range(.5f, 5f)); // wait a little

        if (GameManagerScript.IsPerformanceTesting)
        {
            if (ControllerScript.currentController.GetCurrentTargetsWithIDs(new[] {teamId}).Length >
                PlayerPrefs.GetInt("AI_COUNT_PER_TEAM", 18))
            {
                yield break; // spawn a new guy once another dies
            }

            SpawnAiNow(teamId);
        }
        else if (!GameManagerScript.IsZombieMode && gameObject)
        {
            SpawnAiNow(teamId);
        }
    }

    private void SpawnAiNow(int teamId)
    {
        var spawn = GetSpawnPosition(teamId);

        // Picks a random prefab from the team's array; the int overload of Random.Range excludes
        // the upper bound.
        Instantiate(_soldiers[teamId][Random.Range(0, _soldiers[teamId].Length)],
            spawn.position,
            Quaternion.Euler(0, Random.Range(0f, 360f), 0));
    }

    /// <summary>
    /// Does nothing when ZOMBIE_TEAM_SPAWN is 0. Whatever teamId is given, the soldier spawns at an
    /// allied position.
    /// </summary>
    public void SpawnAiZombieNow(int teamId)
    {
        if (PlayerPrefs.GetInt("ZOMBIE_TEAM_SPAWN", 1) == 0) return;
        var spawn = GetSpawnPosition(GameManagerScript.AlliedTeamId);
        var clone = Instantiate(_soldiers[teamId][Random.Range(0, _soldiers[teamId].Length)],
            spawn.position,
            Quaternion.Euler(0, Random.Range(0f, 360f), 0));
        clone.AddComponent<ZombieAiConverter>();
    }

    /// <summary>
    /// Waits 0.1 to 2 seconds, stops if the manager is gone, then puts a random zombie prefab at a
    /// hostile-team spawn.
    /// </summary>
    private IEnumerator<float> SpawnZombieNow()
    {
        yield return Timing.WaitForSeconds(Random.Range(.1f, 2f)); // wait a little
        if (!gameObject) yield break;
        var spawn = GetSpawnPosition(GameManagerScript.HostileTeamId);

        Instantiate(_zombies[Random.Range(0, _zombies.Length)],
            spawn.position,
            Quaternion.Euler(0, Random.Range(0f, 360f), 0));
    }

    private Transform GetSpawnPositionAmbush(int teamId)
    {
        // The defending team is the allied one when the player defends and the hostile one
        // otherwise; it uses a random child of the defender area, and the other team uses the
        // attacker area.
        if (teamId == (GameManagerScript.IsDefending
            ? GameManagerScript.AlliedTeamId
            : GameManagerScript.HostileTeamId))
        {
            // defend
            return spawnsDefender.GetChild(Random.Range(0, spawnsDefender.childCount));
        }

        // attack
        return spawnsAttacker.GetChild(Random.Range(0, spawnsAttacker.childCount));
    }

    private Transform GetSpawnPositionCommand(int teamId)
    {
        // In commander mode the allied team always uses the defender area.
        if (teamId == GameManagerScript.AlliedTeamId)
        {
            // defend
            return spawnsDefender.GetChild(Random.Range(0, spawnsDefender.childCount));
        }

        // attack
        return spawnsAttacker.GetChild(Random.Range(0, spawnsAttacker.childCount));
    }

    /// <summary>
    /// Each area gets the weight 1 / squared distance from the reference point. The allied team
    /// takes a random child of the closest area; the other team draws among the remaining areas in
    /// proportion to their weights. For example, squared distances of 100, 400 and 2500 give 0.01,
    /// 0.0025 and 0.0004; the first is dropped, so the second is chosen about 86% of the time.
    /// </summary>
    private Transform GetSpawnPositionNormal(int teamId)
    {
        var isPlayerTeam = HelperFunctions.IsPlayerTeam(teamId);

        // Uses the camera when there is one; without a camera and without a stored point, a random
        // area's position becomes the point; otherwise the last point is kept.
        if (Camera.main == null && _lastCamPos.Equals(Vector3.zero))
        {
            // not gameover yet still main camera is null
            _lastCamPos = spawns[Random.Range(0, spawns.Length)].transform.position;
        }
        else if (Camera.main != null)
        {
            // regular situation
            _lastCamPos = Camera.main.transform.position;
        }

        // compute sum
        GameObject closest = null;
        var minSqDist = float.MaxValue;

        var sum = .0f;
        var weights = new Dictionary<GameObject, float>();
        foreach (var spawn in spawns)
        {
            var sqDist = Vector3.SqrMagnitude(_lastCamPos - spawn.transform.position);
            var weighted = 1f / sqDist;
            sum += weighted;
            weights[spawn] = weighted;
            if (sqDist < minSqDist)
            {
                closest = spawn;
                minSqDist = sqDist;
            }
        }

        // Removes the closest area's share so the draw only lands among the other areas.
        sum -= weights[closest];

        // determine spawn position
        var rand = Random.Range(.0f, sum);
        // find corresponding spawn
        var stepper = .0f;


        if (isPlayerTeam)
                {
                    // own team - spawn at closest spawn
                    var area = closest.transform;
                    return area.GetChild(Random.Range(0, area.childCount));
                }

                // Walks the running total of weights; the first area whose total reaches rand
                // wins.
                foreach (var spawn in spawns)
                {
                    if (spawn == closest)
                        continue;

                    stepper += weights[spawn];

                    if (rand <= stepper)
                    {
                        var area = spawn.transform;
                        return area.GetChild(Random.Range(0, area.childCount));
                    }
                }


        Debug.LogError("Spawns might be empty (== contain no childs)");
        return null;
    }

    /// <summary>
    /// Ambush is checked before commander mode.
    /// </summary>
    private Transform GetSpawnPosition(int teamId)
    {
        if (GameManagerScript.IsAmbush)
            return GetSpawnPositionAmbush(teamId);

        if (GameManagerScript.IsCommanderMode)
            return GetSpawnPositionCommand(teamId);

        return GetSpawnPositionNormal(teamId);
    }

    /// <summary>
    /// Does nothing in zombie or performance mode, after game over, or for an unknown team. Each
    /// call counts a kill first. In ambush, points drop only for the attacking side (playerTeam !=
    /// isDefender). For example, when the player defends, a hostile loss gives false != true, so
    /// the hostile pool drops. Zero or fewer points ends the game with this team as loser.
    /// </summary>
    public void ReducePoints(int teamID, int amount)
    {
        if (GameManagerScript.IsZombieMode || GameManagerScript.IsPerformanceTesting) 
            return;

        if (gameOver || !_points.ContainsKey(teamID)) return;
        if (GameManagerScript.IsCommanderMode)
        {
            if (teamID == GameManagerScript.AlliedTeamId) teamKillsCommander++;
            else enemyKillsCommander++;
        }
        else if (teamID == GameManagerScript.AlliedTeamId) teamKills++;
        else enemyKills++;

        if (GameManagerScript.IsAmbush)
        {
            var isDefender = GameManagerScript.IsDefending;
            var playerTeam = HelperFunctions.IsPlayerTeam(teamID);

            var updatePoints = playerTeam != isDefender;
            if (!updatePoints) return;

            _points[teamID] -= amount;
            var pts = _points[teamID];
            var rel = (float) _points[teamID] / startingPoints;
            GameManagerScript.GetGUIManager().UpdateAmbushPoints(pts, rel, false);
        }
        else
        {
            _points[teamID] -= amount;
            var pts = _points[teamID];
            var rel = (float) _points[teamID] / startingPoints;
            GameManagerScript.GetGUIManager().UpdateTeamPoints(pts, rel, teamID);
        }

        if (_points[teamID] <= 0)
        {
            GameOver(teamID);
        }
    }

    /// <summary>
    /// Takes one point per lost flag and shows the share relative to the flag count; GameOver
    /// itself stops a second ending.
    /// </summary>
    public void ReducePointsFlag(int teamID)
    {
        _points[teamID] -= 1;
        var pts = _points[teamID];
        var rel = (float) _points[teamID] / startingFlags.Length;
        GameManagerScript.GetGUIManager().UpdateAmbushPoints(pts, rel, true);

        if (_points[teamID] <= 0)
        {
            GameOver(teamID);
        }
    }

    public void GameOver(int loserID)
    {
        if (gameOver)
            return;
        gameOver = true;

        // The player wins whenever the losing team is not the allied one.
        var playerWon = !HelperFunctions.IsPlayerTeam(loserID);

        PlayerPrefs.SetInt("p_W", PlayerPrefs.GetInt("p_W", 0) + (playerWon ? 1 : 0));


        // show text
        GameManagerScript.GetGUIManager().PlayGameOverTransition(playerWon);


        PlayerPrefs.SetInt("WON_LAST_BATTLE", playerWon ? 1 : 0);
        var sceneIndex = PlayerPrefs.GetInt("SCENE_INDEX", 0);
        // After an ambush win on a fixed map (scene index other than -1), AMBUSH_MAP_INDEX is set
        // to the next index.
        if (GameManagerScript.IsAmbush && playerWon && sceneIndex != -1)
        {
            PlayerPrefs.SetInt("AMBUSH_MAP_INDEX", 1 + sceneIndex);
        }

        Timing.RunCoroutine(LoadMenuAfterBattle());
    }

    private IEnumerator<float> LoadMenuAfterBattle()
    {
        yield return Timing.WaitForSeconds(3);
        SceneManager.LoadScene("MatchOverScene");
    }

    /// <summary>
    /// The wave is the integer result of kills divided by 50, e.g. 137 kills gives (137 - 37) / 50
    /// = 2. Every 50th kill shows the wave banner. Each kill spawns one zombie, plus a second while
    /// kills are below _zombieCount, so the number alive grows by one per kill until then.
    /// </summary>
    public void ZombieKilled()
    {
        _zombiesKilled++;
        var currentWave = (_zombiesKilled - _zombiesKilled % 50) / 50;
        GameManagerScript.GetGUIManager().zombieKillCount.SetText(_zombiesKilled.ToString());
        GameManagerScript.GetGUIManager().zombieWave.SetText(currentWave.ToString());
        if (_zombiesKilled % 50 == 0)
            GameManagerScript.GetGUIManager().ShowZombieWave(currentWave);
        Timing.RunCoroutine(SpawnZombieNow());
        if (_zombiesKilled < _zombieCount)
            Timing.RunCoroutine(SpawnZombieNow());
    }

    /// <summary>
    /// Splits toSpawn evenly and drops an odd one, e.g. 7 gives 3 per team; below 2 nothing spawns.
    /// CancelWith stops pending spawns if this object is destroyed.
    /// </summary>
    public void SpawnAis(int toSpawn)
    {
        if (toSpawn < 2) return;

        for (var i = 0; i < toSpawn / 2; i++)
        {
            Timing.RunCoroutine(SpawnAi(GameManagerScript.AlliedTeamId).CancelWith(gameObject));
        }

        for (var i = 0; i < toSpawn / 2; i++)
        {
            Timing.RunCoroutine(SpawnAi(GameManagerScript.HostileTeamId).CancelWith(gameObject));
        }
    }

    /// <summary>
    /// Saves the scores before clearing static references held by ZombieScript and AmmoBoxScript.
    /// </summary>
    private void OnDestroy()
    {
        SetScores();

        ResetVariables();
    }

    private void ResetVariables()
    {
        ZombieScript.players = null;
        AmmoBoxScript.reviveBoxes = null;
        AmmoBoxScript.ammoBoxes = null;
    }

    private void SetScores()
    {
        PlayerPrefs.SetInt("ZKillS", _zombiesKilled);
        // p_ZK keeps a running total, while ZKillS holds only this match.
        PlayerPrefs.SetInt("p_ZK", PlayerPrefs.GetInt("p_ZK", 0) + _zombiesKilled);
        PlayerPrefs.SetInt("p_EK", enemyKills);
        PlayerPrefs.SetInt("p_TK", teamKills);
        PlayerPrefs.SetInt("p_EK_C", enemyKillsCommander);
        PlayerPrefs.SetInt("p_TK_C", teamKillsCommander);
        // Float division with the divisor at least 1, so 30 enemy kills and 0 team kills store 30.
        PlayerPrefs.SetFloat("p_K_D", enemyKills / Math.Max(1f, teamKills));
        PlayerPrefs.SetFloat("p_K_D_C", enemyKillsCommander / Math.Max(1f, teamKillsCommander));
    }
}
