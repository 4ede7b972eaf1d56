/*
 * A 2D line stored as a point and a unit normal. The dot product of (p - point) with the normal
 * tells which side p lies on, and its absolute value is p's distance from the line.
 */
using UnityEngine;

namespace CodeDefence.Pathfinding
{
    public struct Line
    {
        private readonly Vector2 pointOnLine;
        // Unit normal, pointing away from the side the path comes from.
        private readonly Vector2 normal;

        public Line(Vector2 pointOnLine, Vector2 pointOnApproachSide)
        {
            this.pointOnLine = pointOnLine;
            normal = (pointOnLine - pointOnApproachSide).normalized;
        }

        public bool HasCrossedLine(Vector2 p)
        {
            return SignedDistance(p) > 0;
        }

        public float DistanceFromPoint(Vector2 p)
        {
            return Mathf.Abs(SignedDistance(p));
        }

        private float SignedDistance(Vector2 p)
        {
            return (p.x - pointOnLine.x) * normal.x + (p.y - pointOnLine.y) * normal.y;
        }
    }
}
