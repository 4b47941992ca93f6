/*
 * Controls one enemy that picks a target tagged "ZombieTarget" by weighted chance, chases it on a
 * NavMesh, attacks at close range and dies as a ragdoll or, sometimes, a crawler. Start randomizes
 * size and tint, scales health with the kill count, enables the agent, then starts a shout loop
 * and a spawn timer. After 3.75 seconds the timer sets a destination, picks a walk speed and
 * starts _SlowUpdate, which re-targets and switches attack and run animations by squared distance
 * until Damage brings health to zero. KillZombie then either restarts the loop as a crawler with
 * fresh health or ragdolls the body, reports the kill and disables the script. The player list and
 * both managers are static, so every instance shares them.
 */
using MEC;
using System.Collections.Generic;
using TacticalAI;
using UnityEngine;
using UnityEngine.AI;

public class ZombieScript : MonoBehaviour
{
  // ------Sound Settings------
  private static SoundDistributor _soundDistributor;

  // ------Game Settings------
  private static GameStateManager _gameState;

  private NavMeshAgent agent;
  private Animator anim;
  /// <summary>
  /// Squared distance: a third of the squared gap to the destination when it was set, so
  /// _SlowUpdate re-paths once the remaining squared gap drops below it.
  /// </summary>
  private float threshold;
  public static GameObject[] players;
  private GameObject target;
  private float health;
  public RuntimeAnimatorController[] animators;
  public RuntimeAnimatorController crawlAnimator;

  // ------Improment Variables------
  private bool isCrawler;

  // ------Game Objects------
  public GameObject marker;

  // -------Audio Stuffs-------
  private AudioSource _audio;

  private void Awake()
  {
    this.isCrawler = false;

    agent = GetComponent<NavMeshAgent>();
    agent.enabled = false;
    this._audio = GetComponent<AudioSource>();
  }

  private void Start()
  {
    transform.localScale *= Random.Range(0.85f, 1.15f);

    foreach(SkinnedMeshRenderer smr in GetComponentsInChildren<SkinnedMeshRenderer>())
    {
      Color c = smr.material.color;
      smr.material.color = new Color(c.r + Random.Range(-0.1f, 0.1f), c.g, c.b + Random.Range(-0.1f, 0.1f), c.a);
    }

    if (players == null || players.Length == 0)
      UpdatePlayerList();

    // With no target the zombie stays inert: the agent stays disabled, no coroutines run and anim
    // stays null, so Damage only lowers health.
    if (players == null || players.Length == 0)
      return;

    // Sound Distributor
    _soundDistributor = GameManagerScript.GetSoundDistributor();

    // Gamestate Manager
    _gameState = GameManagerScript.GetGameStateManager();

    // Example: after 400 kills health is 400 × 0.0025 + 1 = 2.
    health = _gameState.ZombiesKilled * 0.0025f + 1f;

    anim = GetComponent<Animator>();
    anim.runtimeAnimatorController = animators[Random.Range(0, animators.Length)];
    animators = null;

    agent.enabled = true;

    Timing.RunCoroutine(WaitAndShout().CancelWith(this.gameObject));
    Timing.RunCoroutine(SpawnTimer().CancelWith(this.gameObject));
  }

  private static void UpdatePlayerList()
  {
    players = GameObject.FindGameObjectsWithTag("ZombieTarget");
  }

  private void SetZombieDestination()
  {
    // Also reached after death or target loss disables the agent, which stops movement for good.
    if(players.Length == 0 || !agent.enabled)
    {
      anim.SetInteger("SpeedIndex", 0);
      agent.enabled = false;
      return;
    }

    //15 percent chance every timestep to choose a new player, closer players being more likely
    if (target == null || Random.Range(0f, 1f) < 0.15f)
    {
      UpdatePlayerList();

      if (players.Length == 0)
      {
        anim.SetInteger("SpeedIndex", 0);
        agent.enabled = false;
        return;
      }

      float weightSum = 0f;
      Dictionary<GameObject, float> weights = new Dictionary<GameObject, float>();

      foreach (GameObject g in players)
      {
        float sqDist = (g.transform.position - this.transform.position).sqrMagnitude;
        // Inverse squared distance: a player 2 units away weighs 0.25, one 4 units away 0.0625, so
        // the nearer is picked four times as often.
        float weight = 1f/sqDist;
        weightSum += weight;
        weights[g] = weight;
      }

      // Walks the cumulative weights in the same order as they were summed until the draw falls
      // inside one player's share.
      float randomWeight = Random.Range(0f, weightSum);
      float stepper = 0f;
      foreach(GameObject g in players)
      {
        stepper += weights[g];
        if(randomWeight <= stepper)
        {
          target = g;
          break;
        }
      }
    }

    agent.SetDestination(target.transform.position);

    threshold = (agent.destination - transform.position).sqrMagnitude / 3;
  }

  private IEnumerator<float> SpawnTimer()
  {
    yield return Timing.WaitForSeconds(3.75f);
    SetZombieDestination();

    // Waits one frame at a time until the agent has computed a path.
    while(!agent.hasPath)
      yield return float.NegativeInfinity;

    // Integer Random.Range excludes the upper bound, so this is 1 or 2; 2 adds 3.8 to speed, 1.8
    // more for "ZombieHulk", and "ZombieBroken" then scales the total by 0.85.
    int typeOfWalk = Random.Range(1, 3);
    anim.SetInteger("SpeedIndex", typeOfWalk);
    agent.speed += typeOfWalk == 2 ? 3.8f : 0.55f;
    agent.speed *= anim.runtimeAnimatorController.name.Equals("ZombieBroken") ? 0.85f : 1f;
    if (anim.runtimeAnimatorController.name.Equals("ZombieHulk") && typeOfWalk == 2)
      agent.speed += 1.8f;

    Timing.RunCoroutine(_SlowUpdate().CancelWith(this.gameObject), Segment.SlowUpdate);
  }

  private IEnumerator<float> _SlowUpdate()
  {
    // Runs once per slow-update tick; after a crawler conversion a new instance of this loop takes
    // over with the crawler's health.
    while (health > 0f)
    {
      if (players.Length != 0)
      {
        if (target == null || !agent.hasPath)
        {
          anim.SetInteger("SpeedIndex", 0);
          agent.speed = 0f;
          SetZombieDestination();
        }
        else
        {
          Vector3 curPos = gameObject.transform.position;
          float distanceToDestination = (agent.destination - curPos).sqrMagnitude;
          float distanceToTarget = (target.transform.position - curPos).sqrMagnitude;

          // Re-paths when the remaining squared gap is under the threshold, when the target is
          // less than half the destination's squared distance away, or when the agent is nearly
          // stopped.
          if (threshold > distanceToDestination || distanceToDestination / 2 > distanceToTarget || agent.velocity.sqrMagnitude < 1)
          {
            SetZombieDestination();
          }

          //Switch for Attack animator and stopping
          if (distanceToTarget < 14)
          {
            // 14 is a squared distance, so attacks start within about 3.74 units; AttackIndex is
            // 0, 1 or 2.
            anim.SetInteger("AttackIndex", Random.Range(0, 3));
            if (!this._audio.isPlaying)
            {
              this._audio.clip = _soundDistributor.GetZombieSound();
              this._audio.Play();
            }

            // Crawlers keep their crawl speed even when touching the target.
            if (distanceToTarget < 1 && !this.isCrawler)
            {
              anim.SetInteger("SpeedIndex", 0);
              agent.speed = 0;
            }
          }
          else //Run when enemy is away
          {
            // -1 leaves the attack animations.
            anim.SetInteger("AttackIndex", -1);
            if (!this.isCrawler)
            {
              anim.SetInteger("SpeedIndex", 2);
              // Non-crawlers far from the target always run at 4.6, replacing the walk speed
              // picked at spawn.
              agent.speed = 4.6f;
            }
          }
        }
      }
      else
        anim.SetInteger("SpeedIndex", 0);

      yield return 0f;
    }

    // Reached once health is 0 or less; the object is removed after this delay unless KillZombie
    // started a crawler, whose own loop removes it once it dies.
    KillZombie();
    if (this.enabled)
      yield break;

    yield return Timing.WaitForSeconds(HelperFunctions.timeUntilDestroyBody / 2f);
    Destroy(this.gameObject);
  }

  private IEnumerator<float> WaitAndShout()
  {
    // Checked only after each 2 to 10 second wait, so the loop ends on the first check after the
    // agent is disabled.
    while (this.agent.enabled)
    {
      yield return Timing.WaitForSeconds(Random.Range(2f, 10f));
      if (!this._audio.isPlaying)
      {
        this._audio.clip = _soundDistributor.GetZombieSound();
        this._audio.Play();
      }
    }
  }

  public void Damage(float damage)
  {
    this.health -= damage;

    if (anim != null)
    {
      // Integer range, so DamageIndex is 0 or 1.
      anim.SetInteger("DamageIndex", Random.Range(0, 2));
      anim.SetTrigger("Damage");

      // Anything above run speed drops to 4.6; below 1.5 (standing) starts a run, or a crawl for a
      // crawler, while a crawler's 1.5 is kept.
      if(agent.speed >= 4.7f)
      {
        // Returning here skips the standing check below.
        agent.speed = 4.6f;
        return;
      }

      if (agent.speed < 1.5f)
      {
        anim.SetInteger("SpeedIndex", this.isCrawler ? 1 : 2);
        agent.speed = this.isCrawler ? 1.5f : 4.6f;
      }
    }
  }

  private void KillZombie()
  {
    // 17.5% chance of a louder death sound.
    if (Random.Range(0f, 1f) < 0.175f)
      this._audio.PlayOneShot(_soundDistributor.GetZombieSound(), 1.25f);

    // Only a non-crawler can convert, with a 12.5% chance, so a zombie becomes a crawler at most
    // once and dies for good the next time.
    if(!this.isCrawler && Random.Range(0f, 1f) < 0.125f)
    {
      this.isCrawler = true;
      Timing.RunCoroutine(ChangeToCrawler().CancelWith(this.gameObject));
      return;
    }

    //Marker
    marker.SetActive(false);

    // Killed Zombie
    _gameState.ZombieKilled();
    
    //Animator
    this.anim.enabled = false;

    //Navmesh
    this.agent.enabled = false;

    //Ragdoll (wow, that's easy)
    foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
      rb.isKinematic = false;

    foreach (SphereCollider sc in GetComponentsInChildren<SphereCollider>())
      sc.gameObject.tag = "Untagged";

    Destroy(this.gameObject.GetComponent<TargetScript>());

    //Disable Script
    this.enabled = false;
  }

  private IEnumerator<float> ChangeToCrawler()
  {
    anim.SetTrigger("Crawl");
    yield return Timing.WaitForSeconds(0.1f);
    // Integer range, so the crawler gets 1, 2 or 3 health.
    this.health = Random.Range(1, 4);
    anim.runtimeAnimatorController = crawlAnimator;
    anim.SetInteger("SpeedIndex", 1);
    agent.speed = 1.5f;

    // The earlier loop stops itself because the script stays enabled, leaving this one in charge.
    Timing.RunCoroutine(_SlowUpdate().CancelWith(this.gameObject), Segment.SlowUpdate);
  }
}
