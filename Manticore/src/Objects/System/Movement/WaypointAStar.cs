/*
 * Runs A* over the waypoint graph instead of the full movement grid; the base class is built on
 * the waypoint node array. GenerateRoute snaps the start and end grid nodes to their nearest
 * waypoints by Manhattan distance and searches between those two. It returns null when the graph
 * yields no waypoint or when both ends snap to the same one. ConvertIdRoutesToWaypointRoute maps
 * the resulting ids back to Waypoint objects through the graph's indexer.
 */
using Manticore.Movement;

namespace Manticore.Objects.System.Movement
{
    public class WaypointAStar : AStar, IRouteGenerator
    {
        private WaypointGraph mWaypointGraph;

        private AStarMovementNode[] mNodes;

        public WaypointAStar(
            WaypointGraph graph, 
            AStarMovementNode[] originalNodeList,
            AStarMovementNode[] waypointNodes)
            : base(waypointNodes)
        {
            // mNodes is the full grid, indexed by the grid node ids passed to GenerateRoute, while
            // the base class holds only waypoint nodes.
            mNodes = originalNodeList;
            mWaypointGraph = graph;
            // Defaults to true here; MixedPathAStar sets it to false right after constructing its
            // instance.
            GenerateReversedRoute = true;
        }

        public WaypointGraph WaypointGraph
        {
            get { return mWaypointGraph; }
            set { mWaypointGraph = value; }
        }

        public Waypoint[] ConvertIdRoutesToWaypointRoute(int[] wayPoints)
        {
            Waypoint[] waypoints = new Waypoint[wayPoints.Length];
            for (int i = 0; i < wayPoints.Length; i++)
            {
                waypoints[i] = mWaypointGraph[wayPoints[i]];
            }
            return waypoints;
        }

        public int[] GenerateRoute(int startNodeId, int endNodeId)
        {
            float minDistanceToStart = float.MaxValue;
            float minDistanceToEnd = float.MaxValue;
            Waypoint closestEndNode = null;
            Waypoint closestStartNode = null;

            for (int i = 0; i < mWaypointGraph.Count; i++)
            {
                // Each waypoint is scored against both ends in the same pass. The strict
                // comparison keeps the earliest waypoint when distances tie.
                float distance = CalculateManhattan(mNodes[startNodeId].Position, mWaypointGraph[i].Position);

                if (minDistanceToStart > distance)
                {
                    minDistanceToStart = distance;
                    closestStartNode = mWaypointGraph[i];
                }

                distance = CalculateManhattan(mNodes[endNodeId].Position, mWaypointGraph[i].Position);

                if (minDistanceToEnd > distance)
                {
                    minDistanceToEnd = distance;
                    closestEndNode = mWaypointGraph[i];
                }
            }

            // A shared nearest waypoint yields null instead of a one-point route, and
            // MixedPathAStar then falls back to plain A* over the grid.
            if (!(closestEndNode == null || closestStartNode == null
                || closestEndNode.NodeId == closestStartNode.NodeId))
            {
                return base.GenerateRoute(closestStartNode.NodeId, closestEndNode.NodeId);
            }

            return null;
        }
    }
}
