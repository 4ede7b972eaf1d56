/*
 * Bundles a start, an end and the callback that receives the waypoints and whether any path was
 * found.
 */
using System;
using UnityEngine;

namespace CodeDefence.Pathfinding
{
    public struct PathRequest
    {
        public Vector3 pathStart;
        public Vector3 pathEnd;
        public Action<Vector3[], bool> callback;

        public PathRequest(Vector3 start, Vector3 end, Action<Vector3[], bool> callback)
        {
            pathStart = start;
            pathEnd = end;
            this.callback = callback;
        }
    }
}
