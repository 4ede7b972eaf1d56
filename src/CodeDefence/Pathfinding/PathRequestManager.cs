/*
 * Answers a path request before RequestPath returns: FindPath runs on the static instance, and the
 * callback gets true only when at least one waypoint came back. FindPath maps both ends to grid
 * nodes and runs A* with a Heap open set and a HashSet closed set. RetracePath then follows parent
 * links back and keeps only the corners. Node objects belong to PathGrid and keep their costs
 * between searches. instance is set in Awake, so no request may run before then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CodeDefence.Pathfinding
{
    // A* over the PathGrid on the same object; each request is answered at once.
    public class PathRequestManager : MonoBehaviour
    {
        private static PathRequestManager instance;
        private PathGrid grid;

        private void Awake()
        {
            // The last manager to wake becomes the one every static RequestPath call uses.
            instance = this;
            grid = GetComponent<PathGrid>();
        }

        public static void RequestPath(PathRequest request)
        {
            Vector3[] waypoints = instance.FindPath(request.pathStart, request.pathEnd);
            // Success means a non-empty array. When start and target fall in the same node,
            // RetracePath adds nothing and the callback gets false.
            request.callback(waypoints, waypoints.Length > 0);
        }

        private Vector3[] FindPath(Vector3 startPos, Vector3 targetPos)
        {
            Node startNode = grid.NodeFromWorldPoint(startPos);
            Node targetNode = grid.NodeFromWorldPoint(targetPos);

            // NodeFromWorldPoint clamps, so an off-grid point still maps to an edge node and fails
            // here only if that node is blocked.
            if (!startNode.walkable || !targetNode.walkable)
            {
                return new Vector3[0];
            }

            Heap<Node> openSet = new Heap<Node>(grid.MaxSize);
            HashSet<Node> closedSet = new HashSet<Node>();
            // The start's costs are set here because costs left on a Node by an earlier search
            // persist.
            startNode.gCost = 0;
            startNode.hCost = GetDistance(startNode, targetNode);
            openSet.Add(startNode);

            while (openSet.Count > 0)
            {
                Node currentNode = openSet.RemoveFirst();
                closedSet.Add(currentNode);

                // The target is checked when it is removed from the open set, not when first seen
                // as a neighbour, so its gCost is final by then.
                if (currentNode == targetNode)
                {
                    return RetracePath(startNode, targetNode);
                }

                foreach (Node neighbour in grid.GetNeighbours(currentNode))
                {
                    if (!neighbour.walkable || closedSet.Contains(neighbour))
                    {
                        continue;
                    }

                    // Costs left by an earlier search are overwritten when not in the open set.
                    int newCost = currentNode.gCost + GetDistance(currentNode, neighbour);
                    bool inOpenSet = openSet.Contains(neighbour);
                    if (newCost < neighbour.gCost || !inOpenSet)
                    {
                        neighbour.gCost = newCost;
                        neighbour.hCost = GetDistance(neighbour, targetNode);
                        neighbour.parent = currentNode;

                        // UpdateItem only sifts up, which suits this case: hCost is unchanged and
                        // gCost just fell, so fCost can only have dropped.
                        if (inOpenSet)
                        {
                            openSet.UpdateItem(neighbour);
                        }
                        else
                        {
                            openSet.Add(neighbour);
                        }
                    }
                }
            }

            // The open set ran dry without reaching the target, so the target is unreachable from
            // the start.
            return new Vector3[0];
        }

        // Walks back from the end, keeping the end and each node where the direction changes.
        private static Vector3[] RetracePath(Node startNode, Node endNode)
        {
            List<Vector3> waypoints = new List<Vector3>();
            // Starting at 0,0 means the end node is always added, because a step between
            // neighbours never has a zero direction.
            int oldX = 0, oldY = 0;
            Node currentNode = endNode;

            // The start node itself is never added; the first waypoint is the first turn after it,
            // or the end.
            while (currentNode != startNode)
            {
                int dirX = currentNode.parent.gridX - currentNode.gridX;
                int dirY = currentNode.parent.gridY - currentNode.gridY;
                if (dirX != oldX || dirY != oldY)
                {
                    waypoints.Add(currentNode.worldPosition);
                }

                oldX = dirX;
                oldY = dirY;
                currentNode = currentNode.parent;
            }

            waypoints.Reverse();
            return waypoints.ToArray();
        }

        // 10 per straight step, 14 per diagonal step.
        private static int GetDistance(Node a, Node b)
        {
            int dstX = Math.Abs(a.gridX - b.gridX);
            int dstY = Math.Abs(a.gridY - b.gridY);
            // Example: 3 across and 1 up costs 14 × 1 + 10 × 2 = 34.
            return 14 * Math.Min(dstX, dstY) + 10 * Math.Abs(dstX - dstY);
        }
    }
}
