// Stand-in for the A* pathfinding package (Pathfinding, Pathfinding.RVO): there are no obstacles,
// so a path is the straight line to the target on the ground plane. Not the package itself.
using UnityEngine;

namespace Pathfinding
{
    public class AIPath : MonoBehaviour
    {
        public Transform target;
        public bool canSearch = true;
        public bool canMove = true;
        public float speed = 3f;
        public float rotationSpeed = 360f; // degrees a second

        void Update()
        {
            if (!canSearch || !canMove || target == null)
            {
                return;
            }
            Vector3 toTarget = target.position - transform.position;
            toTarget.y = 0f;
            float distance = toTarget.magnitude;
            if (distance < 1e-4f)
            {
                return;
            }

            // Turn toward the target, at most rotationSpeed degrees a second.
            Vector3 facing = transform.forward;
            float heading = Mathf.Atan2(facing.x, facing.z) * Mathf.Rad2Deg;
            float turn = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg - heading;
            turn = (turn + 540f) % 360f - 180f;
            float maxTurn = rotationSpeed * Time.deltaTime;
            transform.rotation = Quaternion.Euler(0f, heading + Mathf.Clamp(turn, -maxTurn, maxTurn), 0f);

            transform.position += toTarget * (Mathf.Clamp(speed * Time.deltaTime, 0f, distance) / distance);
        }
    }

    public class Seeker : MonoBehaviour
    {
        public bool drawGizmos = true;

        // Straight paths are never requested nor claimed, so there is nothing pending to drop.
        public void ReleaseClaimedPath() { }

        public void CancelCurrentPathRequest(bool pool = true) { }
    }
}

namespace Pathfinding.RVO
{
    // Local avoidance is left out: the component only stands in the prefab.
    public class RVOController : MonoBehaviour { }
}
