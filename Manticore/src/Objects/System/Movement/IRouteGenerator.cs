/*
 * Declares a route generator that works over a settable waypoint array and node ids. GenerateRoute
 * returns an int array for a start and an end id, and the remaining members expose the separate
 * stages of that search to implementers.
 */
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Manticore.Physics;

namespace Manticore.Objects.System.Movement
{
    public interface IRouteGenerator
    {
        bool GenerateReversedRoute { get; set; }
        Waypoint[] Waypoints { get; set; }
        int[] GenerateRoute(int startNodeId, int endNodeId);
        int HandleEndNodeNotPassable(int startNodeId, int endNodeId);
        int SelectNodeFromOpen();
        void CalculateNeighborScores(int startNodeId, int endNodeId);
        int[] TraceOutTheShortestPath(int startNodeId, int endNodeId, bool includeStart);
        int CalculateHeuristicDistance(Vector2 currentNodePosition, Vector2 endNodePosition);
        void ResetAlgorithmValues();
        int[] HandleStartNode(int startNodeId, int endNodeId);
    }
}
