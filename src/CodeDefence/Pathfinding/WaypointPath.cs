/*
 * Turns a waypoint list into boundary lines for smooth following. Each boundary crosses the path
 * turnDst before its waypoint, except the last, which sits on the final waypoint as the finish
 * line. slowDownIndex marks the point counting back from the end where the path length to the end
 * first exceeds stoppingDst.
 */
using UnityEngine;

namespace CodeDefence.Pathfinding
{
    // Turn boundaries on the x/z plane.
    public class WaypointPath
    {
        public readonly Vector3[] lookPoints;
        public readonly Line[] turnBoundaries;
        public readonly int finishLineIndex;
        public readonly int slowDownIndex;

        public WaypointPath(Vector3[] waypoints, Vector3 startPos, float turnDst, float stoppingDst)
        {
            lookPoints = waypoints;
            turnBoundaries = new Line[lookPoints.Length];
            // With no waypoints this is -1 and both loops are skipped.
            finishLineIndex = turnBoundaries.Length - 1;

            Vector2 previousPoint = V3ToV2(startPos);
            for (int i = 0; i < lookPoints.Length; i++)
            {
                Vector2 currentPoint = V3ToV2(lookPoints[i]);
                Vector2 dirToCurrentPoint = (currentPoint - previousPoint).normalized;
                Vector2 turnBoundaryPoint = i == finishLineIndex ? currentPoint : currentPoint - dirToCurrentPoint * turnDst;
                // Stepping back by turnDst keeps the side point behind the line even on a short segment.
                turnBoundaries[i] = new Line(turnBoundaryPoint, previousPoint - dirToCurrentPoint * turnDst);
                previousPoint = turnBoundaryPoint;
            }

            float dstFromEndPoint = 0;
            // Example: four points 2 apart with stoppingDst 3 give 2 at i = 3 and 4 at i = 2, so
            // slowDownIndex is 2. If the whole path is within stoppingDst, slowDownIndex stays 0.
            for (int i = lookPoints.Length - 1; i > 0; i--)
            {
                dstFromEndPoint += Vector3.Distance(lookPoints[i], lookPoints[i - 1]);
                if (dstFromEndPoint > stoppingDst)
                {
                    slowDownIndex = i;
                    break;
                }
            }
        }

        private static Vector2 V3ToV2(Vector3 v3)
        {
            return new Vector2(v3.x, v3.z);
        }
    }
}
