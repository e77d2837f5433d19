/*
 * Lays a grid of A* nodes over the level, one per 32-pixel cell numbered row by row, and turns
 * pairs of world points into routes of cell-centre points through an AStar instance. The
 * constructor builds the nodes and hands their array to AStar. GenerateNeighborhood must then run
 * before any route or first-move lookup, because it fills each node's NeighborIds with only the
 * up, left, right and down cells. SetImpassableCell marks nodes as blocked. Grid width and height
 * are static, so every instance and the static helpers share the dimensions set by the most recent
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Manticore.Objects;
using Manticore.Objects.System.Movement;
using Microsoft.Xna.Framework;

namespace Manticore.Movement
{
    public class GraphManager
    {
        /// <summary>
        /// One node per cell, keyed by id = row * NumNodesHorizontally + column.
        /// </summary>
        private Dictionary<int, AStarMovementNode> mNodes;
        private AStar aStarAlgo;
        private WaypointGraph mWayGraph;

        /// <summary>
        /// The setter casts to AStar, so assigning any other IRouteGenerator throws
        /// InvalidCastException.
        /// </summary>
        public IRouteGenerator AStarAlgo
        {
            get { return aStarAlgo; }
            set { aStarAlgo = (AStar)value; }
        }

        //                   1  2  3  
        //                   4  N  5
        //                   6  7  8
        private int[] mNeighborsToWorkWith = { 2, 4, 5, 7 };

        /// <summary>
        /// Ids passed to SetImpassableCell; this list is only appended to here.
        /// </summary>
        private List<int> mImpassableNodes = new List<int>();

        /// <summary>
        /// Writes the static grid size before CreateGraph, which reads it, then builds AStar over
        /// the finished node set.
        /// </summary>
        public GraphManager(int levelWidth, int levelHeight)
        {
            mNodes = new Dictionary<int, AStarMovementNode>();
            NumNodesHorizontally = levelWidth;
            NumNodesVertically = levelHeight;
        	
            CreateGraph();
            InitializeAStar();
        }

        /// <summary>
        /// Gives AStar the nodes present at this moment, so it must follow CreateGraph. It also
        /// replaces the waypoint graph, so a repeat call discards waypoints added earlier through
        /// AddWaypoint.
        /// </summary>
        public void InitializeAStar()
        {
            mWayGraph = new WaypointGraph();
            aStarAlgo = new AStar(mNodes.Values.ToArray());
        }

        /// <summary>
        /// Adds nodes row by row with ids counting up from zero, placing each at its cell centre:
        /// column j, row i sits at (j*32+16, i*32+16), so id 42 on a 40-wide grid (row 1, column 2)
        /// lands at (80, 48). mNodes is never cleared, so a second call throws on the duplicate
        /// keys passed to Dictionary.Add.
        /// </summary>
        public void CreateGraph()
        {
            int nodeId = 0;
            for (int i = 0; i < NumNodesVertically; i++)
            {
                for (int j = 0; j < NumNodesHorizontally; j++)
                {
                    var region = new MetadataRegion();
                    region.NodePoint = new Vector2(j * 32 + 16, i * 32 + 16);
                    AStarMovementNode aStarNode = new AStarMovementNode(region, null, nodeId);
                    mNodes.Add(nodeId, aStarNode);
                    ++nodeId;
                }
            }
        }

        /// <summary>
        /// For each node, collects its in-grid neighbours by diagram position and keeps only
        /// positions 2, 4, 5 and 7 (up, left, right, down), so routes never move diagonally.
        /// Example on a 40-wide grid: interior id 85 keeps [45, 84, 86, 125], while corner id 0
        /// keeps [1, 40] because positions 2 and 4 are absent.
        /// </summary>
        public void GenerateNeighborhood()
        {
            mWayGraph.GenerateNeighborhood();
            for (int i = 0; i < NumNodesVertically; i++)
            {
                for (int j = 0; j < NumNodesHorizontally; j++)
                {
                    int entry = i * NumNodesHorizontally + j;
                    var neighbors = GenerateNeighborIds(entry);

                    var aStarNode = mNodes[entry];
                    var adj = new List<int>();

                    for (int k = 0; k < mNeighborsToWorkWith.Length; ++k)
                    {
                        if (neighbors.ContainsKey(mNeighborsToWorkWith[k]))
                            adj.Add(neighbors[mNeighborsToWorkWith[k]]);
                    }
                    aStarNode.NeighborIds = adj.ToArray();
                    // Re-stores the same node object under the same key; the assignment above has
                    // already changed it.
                    mNodes.Remove(entry);
                    mNodes.Add(entry, aStarNode);
                }
            }
        }

        /// <summary>
        /// A region name that fails to parse as an integer, or that parses to an id at or above the
        /// node count, is ignored. A blocked node stays in the graph and keeps its neighbour list;
        /// only its Passable flag changes.
        /// </summary>
        public void SetImpassableCell(string metadataRegionName)
        {
            int node = -1;
            if (XBoxSimpleTypeHelpers.Int32.TryParse(metadataRegionName, out node))
            {
    
                if (node < mNodes.Count)
                {
                    mImpassableNodes.Add(node);
                    mNodes[node].Passable = false;
                }
            }
        }

        /// <summary>
        /// Returns neighbour ids keyed by their position in the 3x3 diagram. Cases are tried in
        /// order: interior, the four corners, left column, right column, top row, bottom row, so
        /// each edge branch only sees cells that earlier tests did not claim. Corners must come
        /// before the column tests, or a corner would also receive cells from a row that does not
        /// exist.
        /// </summary>
        private Dictionary<int, int> GenerateNeighborIds(int myId)
        {
            var validNeighbors = new Dictionary<int, int>();
          
            // Interior test: a cell not in the first or last row or column gets all eight
            // neighbours.
            if (myId - NumNodesHorizontally > 0
				&& myId%NumNodesHorizontally != 0
                && myId + NumNodesHorizontally < NumNodesHorizontally * NumNodesVertically
                && myId % NumNodesHorizontally != NumNodesHorizontally - 1)
            {
                FillNeighborsForGraphCenteredNode(myId, validNeighbors);
                return validNeighbors;
            }


			if(FillCornerNeighbors(myId, validNeighbors))
				return validNeighbors;

			if(myId%NumNodesHorizontally == 0) //left column. 
            {
                
                validNeighbors.Add(2, myId - NumNodesHorizontally);
                validNeighbors.Add(3, myId - NumNodesHorizontally + 1);
                validNeighbors.Add(5, myId + 1);
                validNeighbors.Add(7, myId + NumNodesHorizontally);
                validNeighbors.Add(8, myId + NumNodesHorizontally + 1);
                return validNeighbors;
            }


            if (myId % NumNodesHorizontally == NumNodesHorizontally - 1) //right column. 
            {
                validNeighbors.Add(2, myId - NumNodesHorizontally);
                validNeighbors.Add(1, myId - NumNodesHorizontally - 1);
                validNeighbors.Add(4, myId - 1);
                validNeighbors.Add(7, myId + NumNodesHorizontally);
                validNeighbors.Add(6, myId + NumNodesHorizontally - 1);
                return validNeighbors;
            }
            // Top row: subtracting a row width goes below zero.
            if (myId - NumNodesHorizontally < 0)
            {
                validNeighbors.Add(4, myId - 1);
                validNeighbors.Add(5, myId + 1);
                validNeighbors.Add(7, myId + NumNodesHorizontally);
                validNeighbors.Add(6, myId + NumNodesHorizontally - 1);
                validNeighbors.Add(8, myId + NumNodesHorizontally + 1);
                return validNeighbors;
            }
            // Bottom row: adding a row width passes the last id. The lower-left corner, where the
            // sum lands exactly on the cell count, was handled above.
            if (myId + NumNodesHorizontally > NumNodesVertically*NumNodesHorizontally)
            {
                validNeighbors.Add(4, myId - 1);
                validNeighbors.Add(5, myId + 1);
                validNeighbors.Add(2, myId - NumNodesHorizontally);
                validNeighbors.Add(1, myId - NumNodesHorizontally - 1);
                validNeighbors.Add(3, myId - NumNodesHorizontally + 1);
                return validNeighbors;
            }
            return validNeighbors;
        }

        private void FillNeighborsForGraphCenteredNode(int myId, Dictionary<int, int> neighbors)
        {
            neighbors.Add(2, myId - NumNodesHorizontally);
            neighbors.Add(1, myId - NumNodesHorizontally -1);
            neighbors.Add(3, myId - NumNodesHorizontally + 1);
            neighbors.Add(5, myId + 1);
            neighbors.Add(4, myId - 1);
            neighbors.Add(7, myId + NumNodesHorizontally);
            neighbors.Add(8, myId + NumNodesHorizontally - 1);
            neighbors.Add(6, myId + NumNodesHorizontally + 1);
        }

        /// <summary>
        /// Returns false for non-corner ids so GenerateNeighborIds falls through to the edge tests.
        /// The final else is reached only for the lower-right corner, because the outer test limits
        /// myId to the four corner ids.
        /// </summary>
        private bool FillCornerNeighbors(int myId, Dictionary<int, int> neighbors)
        {
            if (myId == 0 || myId == NumNodesHorizontally - 1 || myId == (NumNodesHorizontally*NumNodesVertically) - NumNodesHorizontally || myId == (NumNodesHorizontally*NumNodesVertically) - 1)
            {
                if (myId == 0)//top left.
                {
                    neighbors.Add(5, myId + 1);
                    neighbors.Add(7, myId + NumNodesHorizontally);
                    neighbors.Add(8, myId + NumNodesHorizontally + 1);
                    return true;
                }
                if (myId == NumNodesHorizontally - 1) //top right
                {
                    neighbors.Add(4, myId -1);
                    neighbors.Add(7, myId + NumNodesHorizontally);
                    neighbors.Add(6, myId + NumNodesHorizontally - 1);
                    return true;
                }
                if (myId == NumNodesHorizontally*NumNodesVertically - NumNodesHorizontally) //lower left
                {
                    neighbors.Add(5, myId + 1);
                    neighbors.Add(2, myId - NumNodesHorizontally);
                    neighbors.Add(3, myId - NumNodesHorizontally + 1);
                    return true;
                }
                else
                {
                    //myId= lower right 
                    neighbors.Add(4, myId - 1);
                    neighbors.Add(2, myId - NumNodesHorizontally);
                    neighbors.Add(1, myId - NumNodesHorizontally - 1);
                    return true;
                }
            }
            return false;
        }
  

		/// <summary>
		/// These overloads discard the node ids; the list created here is overwritten, since out
		/// requires a variable.
		/// </summary>
		public Vector2[] GenerateMovePath(Vector2 start, Vector2 end)
		{
			var ids = new List<int>();
			return GenerateMovePath (start, end, false, out ids);
		}

		public Vector2[] GenerateMovePath(Vector2 start, Vector2 end, bool firstMove)
		{
			var ids = new List<int>();
			return GenerateMovePath (start, end, firstMove, out ids);
		}

        /// <summary>
        /// Generates a path of vectors representing world space points to get from start point to end point.
        /// </summary>
        /// <param name="start">Start point</param>
        /// <param name="end">end point</param>
        /// <param name="nodeIds">ids of the nodes along the path</param>
		public Vector2[] GenerateMovePath(Vector2 start, Vector2 end, out List<int> nodeIds)
		{
			return GenerateMovePath (start, end, false, out nodeIds);
		}


        /// <summary>
        /// The start cell comes from CalculateClosestNodeToPoint and may be shifted on a first
        /// move; the end cell is found directly from the end point. The returned points are cell
        /// centres, not the exact start or end.
        /// </summary>
        public Vector2[] GenerateMovePath(Vector2 start, Vector2 end, bool firstMove, out List<int> nodeIds)
        {
            AStarMovementNode startNode = null;
            AStarMovementNode endNode = null;
			int cellX, cellY, startId;
			CalculateClosestNodeToPoint(start, out cellX, out cellY, out startId, end, firstMove);
			// A negative start id yields null for both the path and nodeIds.
			if (startId < 0)
			{
				nodeIds = null;
				return null;
			}
			
			startNode = mNodes[startId];
            cellX = (int)(end.X / Globals.CellSize);
            cellY = (int)(end.Y / Globals.CellSize);
            ClampCellVal(ref cellX, ref cellY);  
            int entry = cellY * NumNodesHorizontally + cellX;

            endNode = mNodes[entry];
            
            // When start and end share a cell, the path is just the exact end point, with that
            // cell's id as the only node id.
            if (startNode.NodeId == endNode.NodeId)
            {
				nodeIds = new List<int>();
				nodeIds.Add(endNode.NodeId);
				return new Vector2[]{ end };
            }

            var route = aStarAlgo.GenerateRoute(startNode.NodeId, endNode.NodeId);
			
            // A single -1 from GenerateRoute means no route; this returns a null path but, unlike
            // the start failure, an empty id list.
            if (route.Length == 1 && route[0] == -1)
            {
				nodeIds = new List<int>();
				return null;
            }

            var vecPath = new List<Vector2>();
            for (int i = 0; i < route.Length; ++i)
            {
                var pointInWorldSpace = mNodes[route[i]].MetadataRegion.NodePoint;
                vecPath.Add(pointInWorldSpace);       
            }
            // Points and ids are both reversed, so they stay index-aligned and run in the opposite
            // order to what GenerateRoute returned.
            vecPath.Reverse();
			nodeIds = new List<int>(route);
			nodeIds.Reverse();
            return vecPath.ToArray();
        }


        /// <summary>
        /// Returns the same id it writes to nodeId. Example with a cell size of 32 on a 40-wide
        /// grid: (70, 40) gives cell (2, 1) and id 1*40+2 = 42.
        /// </summary>
        public static int CalculateClosestNodeToPoint(Vector2 point, out int nodeId)
        {
            var cellX = (int)(point.X / Globals.CellSize);
            var cellY = (int)(point.Y / Globals.CellSize);
            ClampCellVal(ref cellX, ref cellY);
            nodeId = cellY * NumNodesHorizontally + cellX;

            return nodeId;
        }

        /// <summary>
        /// Only nodeId reflects the first-move shift; cellX and cellY still describe the cell
        /// holding the point. The first-move branch reads NeighborIds, so GenerateNeighborhood must
        /// have run.
        /// </summary>
        public void CalculateClosestNodeToPoint(Vector2 point, out int cellX, out int cellY, out int nodeId, Vector2 end, bool firstMove)
        {
			cellX = (int)(point.X / Globals.CellSize);
			cellY = (int)(point.Y / Globals.CellSize);
			ClampCellVal(ref cellX, ref cellY);  
			nodeId = cellY * NumNodesHorizontally + cellX;

			// On a first move, moves the start to whichever neighbour of its cell is passable and
			// nearer the end, so the route begins in the better direction.
			if (firstMove)
			{
				
				var residing = mNodes[nodeId];

				float bestDistance = Vector2.Distance (residing.MetadataRegion.NodePoint, end);
				
				// The start cell's own neighbours, read before residing moves on.
				var nextNodes = residing.NeighborIds;

				for (int i = 0; i < nextNodes.Length; i++)
				{
					var id = nextNodes[i];
					var node = mNodes[id];
					if (node.Passable)
					{
						var distance = Vector2.Distance(node.MetadataRegion.NodePoint, end);

						// The comparison is strict, so a neighbour only as close as the current
						// best does not replace it: ties keep the earlier candidate, and the start
						// cell wins ties.
						if (distance < bestDistance)
						{
							bestDistance = distance;
							residing = node;
						}
					}
				}
				nodeId = residing.NodeId;
			}
           

        }

        /// <summary>
        /// Raises negative cell coordinates to zero, so points left of or above the grid map to its
        /// first column or row; no upper bound is applied here.
        /// </summary>
        public static void ClampCellVal(ref int cellX, ref int cellY)
        {
            if (cellX < 0)
                cellX =0;
            if (cellY < 0)
                cellY = 0;

        }

        /// <summary>
        /// Tests the point against 32-pixel boxes centred on ten cells: ids 460 - i*W and 460 + i*W
        /// for i from 0 to 4, with id 460 checked twice when i is 0. With W = 40 these are 300,
        /// 340, up to 620, which is one column of nine cells.
        /// </summary>
        public bool PlayerInWall(Vector2 vector2)
        {
            for (int i = 0; i < 5; ++i)
            {
                int tempNum = 460;
                int nodeId, nodeId2;
                nodeId = tempNum - NumNodesHorizontally*i;
                nodeId2 = tempNum + NumNodesHorizontally*i;
                var upperPointN = new Vector3( mNodes[nodeId].MetadataRegion.NodePoint.X-16, mNodes[nodeId].MetadataRegion.NodePoint.Y - 16, 0);
                var lowerPointN = new Vector3(mNodes[nodeId].MetadataRegion.NodePoint.X + 16, mNodes[nodeId].MetadataRegion.NodePoint.Y + 16, 0);
                var box = new BoundingBox(upperPointN, lowerPointN);

                upperPointN = new Vector3(mNodes[nodeId2].MetadataRegion.NodePoint.X - 16, mNodes[nodeId2].MetadataRegion.NodePoint.Y - 16, 0);
                lowerPointN = new Vector3(mNodes[nodeId2].MetadataRegion.NodePoint.X + 16, mNodes[nodeId2].MetadataRegion.NodePoint.Y + 16, 0);
                var box2 = new BoundingBox(upperPointN, lowerPointN);
                
                var p = new Vector3(vector2, 0);
                var cont = box.Contains(p);
                var cont2 = box2.Contains(p);
                if (cont == ContainmentType.Contains || cont == ContainmentType.Intersects || cont2 == ContainmentType.Contains || cont2 == ContainmentType.Intersects)
                    return true;
            }
            return false;
        }

	

        /// <summary>
        /// The region name is parsed with Int32.Parse, which throws FormatException for a
        /// non-numeric name. The waypoint joins the graph made by the latest InitializeAStar.
        /// </summary>
        internal void AddWaypoint(MetadataRegion region)
        {
            var point = new Objects.System.Movement.Waypoint(region,
            region.WaypointId, mWayGraph, Int32.Parse(region.RegionName));
            mWayGraph.AddWaypoint(point);
        }


        /// <summary>
        /// Static, and overwritten by each constructor; these values apply only until the first
        /// GraphManager is built, for example in the static CalculateClosestNodeToPoint.
        /// </summary>
        public static int NumNodesHorizontally = 40;
        public static int NumNodesVertically = 23;
		public static Vector2 mTargetNode = new Vector2(150, 200);
    }

}
