using System;
using System.Collections.Generic;
using Manticore.Movement;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Xunit;

namespace Ramen.Tests
{
    /// <summary>
    /// A* over a 5 x 4 grid of 32-unit cells, numbered row by row as GraphManager numbers them
    /// (id = row * 5 + column). S = start (0), G = goal (4), # = wall:
    ///   S . # . G
    ///   . . # . .
    ///   . . # . .
    ///   . . . . .
    /// The shortest route runs down to the gap in the bottom row and back up: 10 steps, 11 cells.
    /// </summary>
    public class PathFindingTests
    {
        private const int Width = 5, Height = 4, Start = 0, Goal = 4;
        private static readonly int[] Wall = { 2, 7, 12 };

        private static Vector2 CellCentre(int id)
        {
            return new Vector2(id % Width * 32 + 16, id / Width * 32 + 16);
        }

        /// <summary>
        /// Nodes made as GraphManager.CreateGraph makes them (a region whose NodePoint is the cell
        /// centre), each linked to the cells above, left, right and below it.
        /// </summary>
        private static AStarMovementNode[] Grid(params int[] walls)
        {
            AStarMovementNode[] nodes = new AStarMovementNode[Width * Height];
            for (int id = 0; id < nodes.Length; id++)
            {
                int x = id % Width, y = id / Width;
                Dictionary<int, int> links = new Dictionary<int, int>();
                if (y > 0) links.Add(2, id - Width);
                if (x > 0) links.Add(4, id - 1);
                if (x < Width - 1) links.Add(5, id + 1);
                if (y < Height - 1) links.Add(7, id + Width);

                MetadataRegion region = new MetadataRegion();
                region.NodePoint = CellCentre(id);
                nodes[id] = new AStarMovementNode(region, links, id);
            }
            foreach (int w in walls)
                nodes[w].Passable = false;
            return nodes;
        }

        /// <summary>The route, start first, is the shortest one and steps only between side-by-side open cells.</summary>
        private static void AssertShortestRouteAroundTheWall(IList<int> route)
        {
            Assert.Equal(11, route.Count);
            Assert.Equal(Start, route[0]);
            Assert.Equal(Goal, route[route.Count - 1]);
            for (int i = 1; i < route.Count; i++)
            {
                Assert.DoesNotContain(route[i], Wall);
                int dx = Math.Abs(route[i] % Width - route[i - 1] % Width);
                int dy = Math.Abs(route[i] / Width - route[i - 1] / Width);
                Assert.Equal(1, dx + dy);
            }
        }

        [Fact]
        public void AStar_FindsTheShortestRouteAroundAWall()
        {
            int[] route = new AStar(Grid(Wall)).GenerateRoute(Start, Goal);

            Array.Reverse(route);   // AStar returns the route goal first
            AssertShortestRouteAroundTheWall(route);
        }

        [Fact]
        public void AStar_ReportsNoRoute_WhenTheWallClosesTheGap()
        {
            int[] route = new AStar(Grid(2, 7, 12, 17)).GenerateRoute(Start, Goal);

            Assert.Equal(new[] { -1 }, route);
        }

        /// <summary>The grid with the wall's cells impassable, then its neighbours generated.</summary>
        private static GraphManager WalledGraph()
        {
            GraphManager graph = new GraphManager(Width, Height);
            foreach (int w in Wall)
                graph.SetImpassableCell(w.ToString());
            graph.GenerateNeighborhood();
            return graph;
        }

        [Fact]
        public void GraphManager_MovePath_TakesTheShortestRouteAroundAWall()
        {
            GraphManager graph = WalledGraph();

            List<int> route;
            graph.GenerateMovePath(CellCentre(Start), CellCentre(Goal), out route);

            AssertShortestRouteAroundTheWall(route);
        }

        [Fact]
        public void GraphManager_FirstMove_StartsFromTheNeighbourNearerTheGoal()
        {
            GraphManager graph = WalledGraph();

            List<int> route;
            graph.GenerateMovePath(CellCentre(Start), CellCentre(Goal), true, out route);

            // Of the corner's two neighbours, cell 1 (to its right) is the nearer to the goal.
            Assert.Equal(1, route[0]);
            Assert.Equal(Goal, route[route.Count - 1]);
        }
    }
}
