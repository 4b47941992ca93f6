// Stand-in for Unity's navigation: NavMeshSurface, NavMesh.SamplePosition and a NavMeshAgent that walks in a straight line.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    /// <summary>
    /// Baking keeps the boxes of the solid, unmoving colliders of the scene as the walkable surface.
    /// </summary>
    public class NavMeshSurface : Behaviour
    {
        public List<Bounds> baked;

        public void BuildNavMesh()
        {
            baked = FindObjectsOfType<Collider>().Where(c => !c.isTrigger && (c.attachedRigidbody == null || c.attachedRigidbody.isKinematic))
                .Select(c => c.bounds).ToList();
            Engine.Log("NavMesh built on " + name + " over " + baked.Count + " colliders");
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public float distance;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// The nearest top of a baked collider straight below or above the point, within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            var best = float.MaxValue;
            foreach (var b in Object.FindObjectsOfType<NavMeshSurface>().Where(s => s.baked != null).SelectMany(s => s.baked))
            {
                if (sourcePosition.x < b.min.x || sourcePosition.x > b.max.x || sourcePosition.z < b.min.z || sourcePosition.z > b.max.z) continue;
                var d = Mathf.Abs(b.max.y - sourcePosition.y);
                if (d > maxDistance || d >= best) continue;
                best = d;
                hit = new NavMeshHit {position = new Vector3(sourcePosition.x, b.max.y, sourcePosition.z), distance = d, hit = true};
            }

            return hit.hit;
        }
    }

    /// <summary>
    /// Walks straight toward its destination at its speed and has a path until it gets there.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool isStopped;
        public bool updateRotation = true;
        private Vector3 _destination;
        private bool _hasPath;

        public Vector3 velocity { get; private set; }
        public bool hasPath => _hasPath;

        public Vector3 destination
        {
            get { return _hasPath ? _destination : transform.position; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            if (!enabled) return false;
            _destination = target;
            _hasPath = true;
            return true;
        }

        private void Update()
        {
            velocity = Vector3.zero;
            if (!_hasPath || isStopped) return;
            var to = _destination - transform.position;
            if (to.magnitude <= Mathf.Max(stoppingDistance, 0.05f))
            {
                _hasPath = false;
                return;
            }

            var step = Vector3.MoveTowards(transform.position, _destination, speed * Time.deltaTime);
            velocity = (step - transform.position) / Mathf.Max(Time.deltaTime, 1e-4f);
            transform.position = step;
            if (updateRotation && new Vector3(to.x, 0, to.z) != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
        }
    }
}
