using System;
using System.Collections.Generic;
using System.Linq;
using Manticore.Movement;
using Manticore.Physics;

namespace Manticore.Objects.System.Movement
{
    public class MixedPathAStar
    {
        /// <summary>
        /// Only routes whose grid Manhattan distance exceeds 128 use waypoints; shorter ones use
        /// plain A*.
        /// </summary>
        public const int WaypointDistCutoff = 128;
        private WaypointAStar mWayStar;
        private AStar mAStar;
        private Waypoint[] mWayPointsForRoute;
        private AStarMovementNode[] mAllNodes;
        private WaypointGraph mWayGraph;
        private List<int> mFullPath;

        public MixedPathAStar(AStarMovementNode[] nodes, WaypointGraph waypointGraph)
        {
            mAStar = new AStar(nodes);
            mWayGraph = waypointGraph;
            mAllNodes = nodes;
            mFullPath = new List<int>(mAllNodes.Length);
        }

        public Waypoint[] Waypoints
        {
            get
            {
                return mWayPointsForRoute;
            }

            set
            {
                mWayPointsForRoute = value;
            }
        }

        /// <summary>
        /// Generates a route utulizing WaypointAstar to the closest
        /// waypoint nodes
        /// </summary>
        /// <param name="startNodeId">Id of the start node</param>
        /// <param name="endNodeId">Id of the end node</param>
        /// <returns>An array of node ids representing the route</returns>
        public int[] GenerateRoute(int startNodeId, int endNodeId)
        {
            // Built lazily on first use and then reused by every call after that.
            if (mWayStar == null)
            {
                mWayStar = new WaypointAStar(mWayGraph, mAllNodes, mWayGraph.Waypoints.ToArray());
                // Turns off the reversed output that the WaypointAStar constructor sets by
                // default.
                mWayStar.GenerateReversedRoute = false;
            }
            int dist = mAStar.CalculateManhattanDistance(
                mAllNodes[startNodeId].MetadataRegion.NodePoint,
                mAllNodes[endNodeId].MetadataRegion.NodePoint);
            // The result is rebuilt in a shared list on every call, and a new array is returned
            // each time.
            mFullPath.Clear();
            if (dist > WaypointDistCutoff)
            {
                int[] wayPathRoute = mWayStar.GenerateRoute(startNodeId, endNodeId);
                if (wayPathRoute != null)
                {
                    mWayPointsForRoute = mWayStar.ConvertIdRoutesToWaypointRoute(wayPathRoute);
                    // With only one waypoint there is no leg between waypoints, so this falls
                    // through to plain A*.
                    if (mWayPointsForRoute.Length > 1)
                    {
                        List<int> partialPath = GeneratePartialPaths(
                            startNodeId, endNodeId, wayPathRoute);
                        int[] routeStart;
                        int[] routeEnd;
                        GenerateRouteToStartAndEnd(startNodeId, endNodeId,
                            partialPath, out routeStart, out routeEnd);
                        // Paths are stored from end to start: the end approach comes first, then
                        // the waypoint legs, then the start approach.
                        CombineMixedPath(mFullPath, partialPath, routeStart, routeEnd);
                        return mFullPath.ToArray();
                    }
                }
                else
                {
                    return mAStar.GenerateRoute(startNodeId, endNodeId);
                }
            }
            return mAStar.GenerateRoute(startNodeId, endNodeId);
        }

        /// <summary>
        /// Generate a partial path that runs along the waypoints
        /// </summary>
        /// <param name="startNodeId">The start node id</param>
        /// <param name="endNodeId">The end node id</param>
        /// <param name="waypointPath">The waypoint path to end</param>
        /// <returns>A list of node ids</returns>
        private List<int> GeneratePartialPaths(int startNodeId, int endNodeId, int[] waypointPath)
        {
            // The first leg is cut back to the node nearest the start, and later legs go in front
            // of it, so the list runs from the end toward the start.
            List<int> partialPath = new List<int>(mWayGraph.GetPreComputedRoute(
                waypointPath[0], waypointPath[1]));

            partialPath = ShortenPathToClosestNode(startNodeId, partialPath, true);
            if (mWayPointsForRoute.Length > 2)
            {
                for (int i = 1; i < mWayPointsForRoute.Length
                        && i + 1 < mWayPointsForRoute.Length; i++)
                {
                    List<int> nextPath = new List<int>(
                        mWayGraph.GetPreComputedRoute(
                        mWayPointsForRoute[i].NodeId, mWayPointsForRoute[i + 1].NodeId));
                    // Only the last leg is cut to the node nearest the end node.
                    if (i + 1 == mWayPointsForRoute.Length - 1)
                    {
                        nextPath = ShortenPathToClosestNode(endNodeId, nextPath, false);
                    }
                    // Adjacent legs share a waypoint node; dropping one copy stops it appearing
                    // twice in the path.
                    if (nextPath.Last() == partialPath.First())
                        partialPath.RemoveAt(0);
                    partialPath.InsertRange(0, nextPath);
                }
            }
            else
            {
                partialPath = ShortenPathToClosestNode(endNodeId, partialPath, false);
            }
            
            return partialPath;
        }

        /// <summary>
        /// Generates Astar paths to the start and end of the waypoint path
        /// </summary>
        /// <param name="startNodeId">The start node id</param>
        /// <param name="endNodeId">The end node id</param>
        /// <param name="partialPath">The route to truncate</param>
        /// <param name="routeStart">A list of nodes that link the start to the path</param>
        /// <param name="routeEnd">A list of nodes that link the end to the path</param>
        private void GenerateRouteToStartAndEnd(
            int startNodeId, int endNodeId, 
            List<int> partialPath, out int[] routeStart, out int[] routeEnd)
        {
            List<int> lStart = new List<int>(
                mAStar.GenerateRoute(startNodeId, partialPath.Last(), true));
            if (lStart.Count > 1)
                lStart.RemoveAt(0);

            routeStart = lStart.ToArray();
            routeEnd = mAStar.GenerateRoute(partialPath.First(), endNodeId, false);
        }

        /// <summary>
        /// Combines austar generated path with a waypoint generated path to create a mixed path
        /// </summary>
        /// <param name="fullPath">The output final path</param>
        /// <param name="partialPath">The partial path</param>
        /// <param name="routeStart">The path from the start node to the path points</param>
        /// <param name="routeEnd">The path from the end node to the path points</param>
        private void CombineMixedPath(List<int> fullPath, List<int> partialPath, int[] routeStart, 
             int[] routeEnd)
        {
            fullPath.AddRange(partialPath);

            // A single -1 entry stands for no route, so it is not added to the path.
            if ((routeStart.Length > 1) 
                || (routeStart.Length == 1 && routeStart[0] != -1))
                fullPath.AddRange(routeStart);

            if ((routeEnd.Length > 1) 
                || (routeEnd.Length == 1 && routeEnd[0] != -1))
                fullPath.InsertRange(0, routeEnd);
        }

        /// <summary>
        /// Shortens a path generated by waypoint stat to start or end at a path node closest to a
        /// start or end node
        /// </summary>
        /// <param name="nodeidNearPath">The node id not on the path to shorten the path for</param>
        /// <param name="partialPath">The path to shorten</param>
        /// <param name="truncateStart">Shortens the beginning of the path if true, 
        /// shortens the end of the path otherwise</param>
        /// <returns>The shortened path</returns>
        private List<int> ShortenPathToClosestNode(int nodeidNearPath, List<int> partialPath, 
            bool truncateStart)
        {
            int bestDist = Int32.MaxValue;
            int bestDistIndex = 0;

            List<int> shortenedPath = new List<int>(partialPath);
            for (int i = 0; i < shortenedPath.Count; i++)
            {
                // All ids index the full node array; a leg holding an id out of range throws here.
                AStarMovementNode nodeOfPath = mAllNodes[shortenedPath[i]];
                AStarMovementNode nodeOfEnd = mAllNodes[nodeidNearPath];
                int dist = mAStar.CalculateManhattanDistance(
                    nodeOfPath.MetadataRegion.NodePoint, nodeOfEnd.MetadataRegion.NodePoint);
                // Strictly greater than, so on a tie the first node in the list wins.
                if (bestDist > dist)
                {
                    bestDist = dist;
                    bestDistIndex = i;
                }
            }
            if (!truncateStart)
            {
                // Keeps the nearest node and everything after it; e.g. with 5 nodes and the
                // nearest at index 2, it keeps indices 2 to 4.
                shortenedPath = partialPath.GetRange(bestDistIndex,
                        shortenedPath.Count - bestDistIndex);
            }
            else
            {
                // Keeps indices 0 to the nearest node inclusive; with the nearest at index 2 that
                // is 3 nodes.
                shortenedPath = partialPath.GetRange(0, bestDistIndex+1);
            }
            return shortenedPath;
        }
    }
}
