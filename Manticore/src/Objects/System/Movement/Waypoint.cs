using System.Collections.Generic;
using System.Linq;

using Manticore;
using Manticore.Movement;

namespace Manticore.Objects.System.Movement
{
    /// <summary>
    /// A pathfinding node made from a MetadataRegion. It keeps the region's waypoint id and its id
    /// in the real graph.
    /// </summary>
    public class Waypoint : AStarMovementNode
    {
        private int mWaypointId;
        private int mRealGraphId;

        /// <summary>
        /// Creates a waypoint node for the given region.
        /// Neighbors are assigned later through InitalizeNeighbors.
        /// </summary>
        /// <param name="region">MetadataRegion that will go into this node</param>
        /// <param name="nodeId">nodeID given to MovementNode ctor.</param>
        /// <param name="graphMan">The waypoint graph this node belongs to.</param>
        /// <param name="realId">The id of this node in the real graph.</param>
        public Waypoint(MetadataRegion region, int nodeId, WaypointGraph graphMan, int realId)
            : base(region, null , nodeId)
        {
            mRealGraphId = realId;
            mWaypointId = region.WaypointId;
        }

        public void InitalizeNeighbors(WaypointGraph graphMan)
        {
            // retrieve the regions that we point at by cycling the surface ids to waypoint ids
            NeighborIds = GetNeighborWaypointIds(graphMan);
        }

        private int[] GetNeighborWaypointIds(WaypointGraph graphMan)
        {
            List<int> neighbors = new List<int>();
            int waypointId;
            // Each neighbor key of the precomputed paths is mapped through the graph to a waypoint
            // id, in dictionary key order.
            foreach (int id in MetadataRegion.PreComputedPathToNeighbors.Keys)
            {
                waypointId = graphMan.GetWaypointId(id);
                neighbors.Add(waypointId);
            }

            return neighbors.ToArray();
        }
    }
}
