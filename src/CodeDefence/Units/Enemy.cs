using CodeDefence.Pathfinding;
using System.Collections.Generic;
using UnityEngine;

namespace CodeDefence.Units
{
    public class Enemy : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> waypoints = new List<Transform>();

        private float speed;
        private int currentWaypoint;

        Quaternion lookRotation;
        Vector3 direction;

        /// <summary>
        /// Requires at least one waypoint. Movement is a fixed 2.5 units per second.
        /// </summary>
        private void Update()
        {
            // Find the direction to the next waypoint
            direction = (waypoints[currentWaypoint].position - transform.position).normalized;
            // Find the rotation towards that waypoint
            lookRotation = Quaternion.LookRotation(direction);
            // Rotate over time towards the target direction
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, Time.deltaTime * 5f);
            // Move towards the waypoint
            transform.position = Vector3.MoveTowards(transform.position, waypoints[currentWaypoint].position, 2.5f * Time.deltaTime);
            // Check if unit is at the waypoint and if there are further waypoints
            if (transform.position == waypoints[currentWaypoint].position && currentWaypoint < (waypoints.Count - 1))
            {
                // Advances only on exact equality, which MoveTowards gives once the waypoint is
                // within one step. The index never passes the last waypoint, so the unit stays
                // there.
                currentWaypoint += 1;
            }
        }
    }
}
