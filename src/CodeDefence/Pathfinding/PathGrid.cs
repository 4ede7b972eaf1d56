/*
 * Builds a fixed grid of Nodes once in Awake and answers the two questions A* asks: which node a
 * world point falls in, and which nodes border a node. The grid is centred on where the object
 * stands at Awake; moving it later does not move the nodes. A node is unwalkable when a sphere of
 * nodeRadius at its centre touches a collider on unwalkableMask, and this is checked only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CodeDefence.Pathfinding
{
    // Nodes over the x/z plane, centred on this object.
    public class PathGrid : MonoBehaviour
    {
        public LayerMask unwalkableMask;
        public Vector2 gridWorldSize;
        public float nodeRadius;

        private Node[,] grid;
        private Vector3 worldBottomLeft;
        private float nodeDiameter;
        private int gridSizeX;
        private int gridSizeY;

        public int MaxSize
        {
            get { return gridSizeX * gridSizeY; }
        }

        private void Awake()
        {
            nodeDiameter = nodeRadius * 2;
            // Rounding sets the cell count: a width of 10 with radius 0.5 gives 10 cells, and so
            // does a width of 10.4.
            gridSizeX = (int)Mathf.Round(gridWorldSize.x / nodeDiameter);
            gridSizeY = (int)Mathf.Round(gridWorldSize.y / nodeDiameter);
            // Offsets by half the rounded cells' span, not half of gridWorldSize, so the grid
            // stays centred after rounding.
            worldBottomLeft = transform.position - Vector3.right * (gridSizeX * nodeRadius) - Vector3.forward * (gridSizeY * nodeRadius);
            grid = new Node[gridSizeX, gridSizeY];

            for (int x = 0; x < gridSizeX; x++)
            {
                for (int y = 0; y < gridSizeY; y++)
                {
                    Vector3 worldPoint = worldBottomLeft + Vector3.right * (x * nodeDiameter + nodeRadius) + Vector3.forward * (y * nodeDiameter + nodeRadius);
                    bool walkable = !Physics.CheckSphere(worldPoint, nodeRadius, unwalkableMask);
                    grid[x, y] = new Node { walkable = walkable, worldPosition = worldPoint, gridX = x, gridY = y };
                }
            }
        }

        // The node whose cell holds the point; points outside the grid give the nearest edge node.
        public Node NodeFromWorldPoint(Vector3 worldPosition)
        {
            // With the left edge at x = -5 and diameter 1, x = 2.7 gives 7.7, which is clamped and
            // then truncated to cell 7.
            int x = (int)Mathf.Clamp((worldPosition.x - worldBottomLeft.x) / nodeDiameter, 0, gridSizeX - 1);
            int y = (int)Mathf.Clamp((worldPosition.z - worldBottomLeft.z) / nodeDiameter, 0, gridSizeY - 1);
            return grid[x, y];
        }

        public List<Node> GetNeighbours(Node node)
        {
            List<Node> neighbours = new List<Node>();

            for (int x = node.gridX - 1; x <= node.gridX + 1; x++)
            {
                for (int y = node.gridY - 1; y <= node.gridY + 1; y++)
                {
                    // A node has up to eight neighbours, diagonals included, and fewer on an edge
                    // or in a corner.
                    if ((x != node.gridX || y != node.gridY) && x >= 0 && x < gridSizeX && y >= 0 && y < gridSizeY)
                    {
                        neighbours.Add(grid[x, y]);
                    }
                }
            }

            return neighbours;
        }
    }
}
