/*
 * Sets up each match and acts as a global access point for it. Awake reads the game mode,
 * defending flag and team ids from PlayerPrefs into static fields. It adds the pool, sound and
 * game-state components to its own object and caches the required GUIManager. Static getters hand
 * these to other scripts, such as GUIManager.Start, which runs after every Awake in the scene.
 * OnDestroy clears the component references, but the mode flags and team ids keep their last
 * values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(GUIManager))]
public class GameManagerScript : MonoBehaviour
{
    private static PoolManager _poolManager;
    private static SoundDistributor _soundDistributor;
    private static GameStateManager _gameStates;
    private static GUIManager _guiManager;
    private static int alliedTeamId;
    private static int hostileTeamId;
    private static PostProcessVolume postProcessVolume;
    private static bool isZombieMode = false;
    private static bool isAmbush = false;
    private static bool isDefending = false;
    private static bool isPerformanceTesting = false;
    private static bool isCommanderMode = false;
    
    public static bool IsCommanderMode { get => isCommanderMode; }
    public static bool IsDefending { get => isDefending; }
    public static bool IsAmbush { get => isAmbush; }
    public static bool IsZombieMode { get => isZombieMode; }
    public static int AlliedTeamId { get => alliedTeamId; }
    public static int HostileTeamId { get => hostileTeamId; }
    public static bool IsPerformanceTesting { get => isPerformanceTesting; }

    private void Awake()
    {
        // GameMode 1 is zombie, 2 ambush, 3 performance testing and 4 commander. Any other value,
        // including the default 0, leaves every flag false.
        isZombieMode = PlayerPrefs.GetInt("GameMode", 0) == 1;
        isAmbush = PlayerPrefs.GetInt("GameMode", 0) == 2;
        isPerformanceTesting = PlayerPrefs.GetInt("GameMode", 0) == 3;
        isCommanderMode = PlayerPrefs.GetInt("GameMode", 0) == 4;
        // A missing or 0 "Defending" preference means defending.
        isDefending = PlayerPrefs.GetInt("Defending", 0) == 0;

        // Commander mode skips this lookup, so GetPostProcessVolume gives null there.
        if (!isCommanderMode)
            postProcessVolume = HelperFunctions.FindDeepChild(transform, "DepthOfField")
                .GetComponentInChildren<PostProcessVolume>();
        
        alliedTeamId = PlayerPrefs.GetInt("TEAM_ID", 0);
        // Defaults of 0 and 1 keep the two team ids different when nothing is stored.
        hostileTeamId = PlayerPrefs.GetInt("ENEMY_ID", 1);
        _poolManager = gameObject.AddComponent<PoolManager>();
        _soundDistributor = gameObject.AddComponent<SoundDistributor>();
        _gameStates = gameObject.AddComponent<GameStateManager>();
        // RequireComponent ensures a GUIManager sits on this object, so this lookup finds one.
        _guiManager = gameObject.GetComponent<GUIManager>();
        
    }

    private void OnDestroy()
    {
        _poolManager = null;
        _soundDistributor = null;
        _gameStates = null;
        _guiManager = null;
        postProcessVolume = null;
    }

    public static PoolManager GetPoolManager()
    {
        return _poolManager;
    }

    public static SoundDistributor GetSoundDistributor()
    {
        return _soundDistributor;
    }

    public static GameStateManager GetGameStateManager()
    {
        return _gameStates;
    }

    public static GUIManager GetGUIManager()
    {
        return _guiManager;
    }

    public static PostProcessVolume GetPostProcessVolume()
    {
        return postProcessVolume;
    }

    public void KillPlayer()
    {
        playercontroller pc = GetGameStateManager().Playercontroller;
        if (!pc)//can be null after dying once
        {
            return;
        }
        // Forwards to the player controller that GameStateManager holds.
        pc.KillPlayer();
    }
}
