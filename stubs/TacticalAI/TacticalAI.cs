// Replacement for the rest of the Tactical AI asset: the controller's target list, targets, health and hit boxes.
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

namespace TacticalAI
{
    public class Target
    {
        public Transform transform;
        internal TargetScript owner;
        public int teamID => owner.myTeamID;
    }

    /// <summary>
    /// Knows every registered target; currentController is the one that woke last.
    /// </summary>
    public class ControllerScript : MonoBehaviour
    {
        public static ControllerScript currentController;
        internal static readonly List<Target> Targets = new List<Target>();

        private void Awake()
        {
            currentController = this;
        }

        public Target[] GetCurrentTargets()
        {
            return Targets.Where(t => t.transform).ToArray();
        }

        public Target[] GetCurrentTargetsWithIDs(int[] ids)
        {
            return GetCurrentTargets().Where(t => ids.Contains(t.teamID)).ToArray();
        }
    }

    /// <summary>
    /// Registers a target for its team while enabled; others aim at targetObjectTransform (this object when unset).
    /// </summary>
    public class TargetScript : MonoBehaviour
    {
        public Transform targetObjectTransform;
        public int myTeamID;
        public int[] alliedTeamsIDs = new int[0];
        public int[] enemyTeamsIDs = new int[0];
        private Target _target;

        private void OnEnable()
        {
            _target = new Target {transform = targetObjectTransform ? targetObjectTransform : transform, owner = this};
            ControllerScript.Targets.Add(_target);
        }

        private void OnDisable()
        {
            ControllerScript.Targets.Remove(_target);
        }
    }

    /// <summary>
    /// A soldier's health: at zero, once, it becomes a ragdoll, stops being a target, its minimap
    /// marker is replaced, its team loses a point and a replacement spawns.
    /// </summary>
    public class HealthScript : MonoBehaviour
    {
        public float health = 100f;
        private bool _dead;

        public void Damage(float damage)
        {
            if (_dead) return;
            health -= damage;
            if (health > 0) return;
            _dead = true;
            var team = GetComponentInChildren<TargetScript>();
            var teamId = team ? team.myTeamID : 0;
            var animator = GetComponentInChildren<Animator>();
            if (animator) animator.enabled = false;
            foreach (var body in GetComponentsInChildren<Rigidbody>()) body.isKinematic = false;
            if (team) Destroy(team);
            foreach (var marker in GetComponentsInChildren<MiniMapDestroyReplacer>()) marker.Replace();
            var game = GameManagerScript.GetGameStateManager();
            if (game)
            {
                game.ReducePoints(teamId, 1);
                Timing.RunCoroutine(game.SpawnAi(teamId));
            }

            Destroy(gameObject, HelperFunctions.timeUntilDestroyBody);
        }
    }

    public class HitBox : MonoBehaviour
    {
        public HealthScript myScript;

        public void Damage(float damage)
        {
            if (myScript) myScript.Damage(damage);
        }
    }
}
