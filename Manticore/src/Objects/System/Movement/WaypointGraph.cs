using System;
using System.Collections.Generic;
using System.Linq;
using CoreData2D;

namespace Manticore.Objects.System.Movement
{
    /*
     *  A data structure that holds a set of waypoints. It keeps track of what point
     *  they are in progress and can generate a route based on two waypoint IDs.
     */
    public class WaypointGraph
    {
        // A list of waypoints added to the graph
        private List<Waypoint> mWaypoints;

        // A map of the real Id (assigned by the user/artist) to the actual index id.
        // The real ID is what shows up in waypoint transitions, so we need to convert the id to the actual waypoint id.
        private Dictionary<int, int> mRealIdToWaypointIdMap;

        // A map of waypointIDs to realIDs. Everything is run consistently with waypoint IDs.
        private Dictionary<int, int> mWaypointIdToRealIdMap;

        // A sorter for the waypoint IDs. Sorting is done because the IDs are calculated by the item's position
        // in a list.
        private Comparison<Waypoint> mWaypointSorterById;

        // Default constructor initializes members.
        public WaypointGraph()
        {
            mWaypoints = new List<Waypoint>();
            mWaypointSorterById = new Comparison<Waypoint>(IdCompare);
            mRealIdToWaypointIdMap = new Dictionary<int, int>();
            mWaypointIdToRealIdMap = new Dictionary<int, int>();
        }

        // Adds a waypoint to the graph and sorts the list by the waypointIDs
        internal void AddWaypoint(Waypoint wayP)
        {
            // Contains uses reference equality unless Waypoint overrides Equals, so only the same
            // instance is skipped; a different waypoint with a repeated region name or WaypointId
            // makes Dictionary.Add throw.
            if (!mWaypoints.Contains(wayP))
            {
                mWaypoints.Add(wayP);

                // The region name must hold a plain integer; Int32.Parse throws FormatException
                // otherwise and OverflowException past the Int32 range, after the waypoint is
                // already in the list.
                int realNodeId = Int32.Parse(wayP.MetadataRegion.RegionName);
                mRealIdToWaypointIdMap.Add(realNodeId, wayP.MetadataRegion.WaypointId);
                mWaypointIdToRealIdMap.Add(wayP.MetadataRegion.WaypointId, realNodeId);

                // Sorting after every add keeps list position equal to NodeId order, which the
                // indexer and GetPreComputedRoute rely on when they index mWaypoints directly.
                mWaypoints.Sort(mWaypointSorterById);
            }
        }

        // Returns the entire list of waypoints, or allows the user to override the list.
        public List<Waypoint> Waypoints
        {
            get { return mWaypoints; } 
            // Replacing the list leaves both id maps unchanged, so they can stop matching the new
            // contents.
            set { mWaypoints = value; }
        }

        // Indexer on WaypointGraph returns waypoint at the id specified
        public Waypoint this [int i]
        {
            get
            {
                return mWaypoints[i];
            }
        }

        // Gets the size of the waypoint list
        public int Count
        {
            get
            {
                return mWaypoints.Count;
            }
        }

        // Compares two waypoints on their ids.
        public int IdCompare(Waypoint way1, Waypoint way2)
        {
            // Explicit comparisons rather than subtraction, so extreme NodeId values cannot
            // overflow the result.
            if (way1.NodeId > way2.NodeId)
                return 1;
            else if (way1.NodeId < way2.NodeId)
                return -1;
            else
                return 0;
        }

        // Gets the pre-computed route between the two waypoints for a smoother transition
        internal int[] GetPreComputedRoute(int startWaypointId, int endWaypointId)
        {
            // The end id is converted to the real id because precomputed paths are keyed by real
            // id; an unknown end id gives -1, and that lookup then fails unless a -1 entry exists.
            int realId = GetRealId(endWaypointId);
            // The start id is used as a list position, so it must lie within 0 to Count - 1.
            return mWaypoints[startWaypointId].MetadataRegion.PreComputedPathToNeighbors[realId];
        }

        // Gets the real ID that the artist used in the studio for the parameter waypoint id.
        internal int GetRealId(int waypointId)
        {
            if (mWaypointIdToRealIdMap.ContainsKey(waypointId))
            {
                return mWaypointIdToRealIdMap[waypointId];
            }
            // -1 marks an id that was never added.
            return -1;
        }

        // Returns the inner waypoint ID given the real waypoint ID from the studio
        internal int GetWaypointId(int nodeId)
        {
            if (mRealIdToWaypointIdMap.ContainsKey(nodeId))
            {
                return mRealIdToWaypointIdMap[nodeId];
            }
            return -1;
        }

        // Neighborhoods the waypoint graph for a quick route lookup
        internal void GenerateNeighborhood()
        {

            // Neighborhood the entire graph
            foreach (Waypoint way in mWaypoints)
            {
                // Run after every waypoint is added, since each waypoint receives the whole graph
                // while building its neighbors.
                way.InitalizeNeighbors(this);
            }
        }
    }
}
