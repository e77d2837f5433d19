using System;
using System.Collections.Generic;
using System.Linq;
using Manticore.Objects.System.Movement;
using Microsoft.Xna.Framework;

namespace Manticore.Movement
{
	/// <summary>
	/// Grid A* over nodes indexed by NodeId. The route is returned end-first unless
	/// GenerateReversedRoute is false; {-1} means no route.
	/// </summary>
	public class AStar : IRouteGenerator
	{
		public bool GenerateReversedRoute { get { return mReversed; } set { mReversed = value; } }

		protected bool mReversed = true;
		protected AStarMovementNode[] mAllNodes;

		//lists, etc
		private bool[] mClosedList;
		private bool[] mOnOpenList;
		private List<int> mOpenList;

		private Waypoint[] mWaypoints;
		public Waypoint[] Waypoints { get { return mWaypoints; } set { mWaypoints = value; } }

		public AStar(AStarMovementNode[] nodeList)
		{
			mAllNodes = nodeList;
			mClosedList = new bool[mAllNodes.Length];
			mOnOpenList = new bool[mAllNodes.Length];
			mOpenList = new List<int>(mAllNodes.Length);
		}
		public int[] HandleStartNode(int startNodeId, int endNodeId)
		{
			if(startNodeId == endNodeId)
			{
				//quickest route ever, they're the same...
				return new int[] { startNodeId };
			}
			if(mAllNodes[startNodeId] == null || !mAllNodes[startNodeId].Passable)
			{
				// Empty array means "keep searching"; any non-empty result is final.
				return new int[] { -1 };
			}

			return new int[] { };
		}
		public int[] GenerateRoute(int startNodeId, int endNodeId)
		{
			return GenerateRoute(startNodeId, endNodeId, true);
		}
		public int[] GenerateRoute(int startNodeId, int endNodeId, bool includeStart)
		{
			//this is a classic implementation of A-Star

			int[] startResult = HandleStartNode(startNodeId, endNodeId);
			if(startResult.Length != 0)
				return startResult;

			//a couple checks..

			//if the destination isn't actually passable, bad things would happen (notably, it would be stuck in a loop and crash}
			//rather than throw some sort of error, a simple On The House rule works, which will take the neighbor with the shortest heuristic (distance+cost).
			endNodeId = HandleEndNodeNotPassable(startNodeId, endNodeId);
			if(endNodeId == -1)
			{
				return new int[] { -1 };
			}


			ResetAlgorithmValues();

			//add the start node to the queue
			mOnOpenList[startNodeId] = true;
			mOpenList.Add(startNodeId);
			mAllNodes[startNodeId].DistanceFromPathStart = 0;
			// Parent 0 is a placeholder; tracing stops when it reaches startNodeId, so node 0's
			// entry is never followed from the start.
			mAllNodes[startNodeId].Parent = 0;

			int currentNodeId = startNodeId;
			bool foundDestination = false;


			//set up

			while(mOpenList.Count > 0)
			{
				currentNodeId = SelectNodeFromOpen();
				if(currentNodeId != -1)
				{
					CalculateNeighborScores(currentNodeId, endNodeId);

					//calculate all the scores for the neighbors of starting now that s is added... but really, we'll do this in another function to keep this clean

					mOpenList.Remove(currentNodeId);
					mClosedList[currentNodeId] = true;
					mOnOpenList[currentNodeId] = false;

					if(currentNodeId != endNodeId)
						continue;

					foundDestination = true;
					break;

				}
				else
				{
					return new int[] { -1 };
				}
			}

			if(!foundDestination)
			{
				return new int[] { -1 };
			}


			return TraceOutTheShortestPath(startNodeId, endNodeId, includeStart);
		}
		public void ResetAlgorithmValues()
		{
			mOpenList.Clear();
			mClosedList = new bool[mAllNodes.Length];
			mOnOpenList = new bool[mAllNodes.Length];
		}

		public int HandleEndNodeNotPassable(int startNodeId, int endNodeId)
		{
			// Swaps a blocked target for its passable neighbour with lowest Heuristic. That value
			// is left from an earlier search or initial data, since this runs before scores are
			// computed.
			if(!mAllNodes[endNodeId].Passable)
			{
				//they're trying to give us an end point that is off limits. oh really, well...

				int bestCandidate = -1;
				int rankOfBestCandidate = int.MaxValue;

				//look for the shortest candidate we can find (heuristic is lowest for passable neighbors)...

				AStarMovementNode dest = mAllNodes[endNodeId];
				for(int i = 0; i < dest.NeighborIds.Length; i++)
				{
					AStarMovementNode neighbor = mAllNodes[dest.NeighborIds[i]];
					if(neighbor.Passable)
					{
						if(neighbor.Heuristic < rankOfBestCandidate)
						{
							bestCandidate = neighbor.NodeId;
							rankOfBestCandidate = neighbor.Heuristic;
						}
					}
				}

				if(bestCandidate == -1)
				{
					//there are no valid options
					return -1;
				}


				return bestCandidate;

			}

			return endNodeId;

		}

		/// <summary>
		/// Picks lowest TotalMoveCost; ties go to the node farthest from the start, which tends to
		/// favour nodes closer to the goal.
		/// </summary>
		public int SelectNodeFromOpen()
		{
			int current = -1;
			float smallestHeuristic = float.MaxValue;
			float largestDistance = 0;	//in pixels

			for(int i = 0; i < mOpenList.Count; i++)
			{
				AStarMovementNode candidate = mAllNodes[mOpenList[i]];
				if(candidate.TotalMoveCost <= smallestHeuristic)
				{
					if(candidate.TotalMoveCost < smallestHeuristic)
					{
						current = candidate.NodeId;
						smallestHeuristic = candidate.TotalMoveCost;
						largestDistance = candidate.DistanceFromPathStart;
					}
					else if(candidate.TotalMoveCost == smallestHeuristic && candidate.DistanceFromPathStart > largestDistance)
					{
						current = candidate.NodeId;
						smallestHeuristic = candidate.TotalMoveCost;
						largestDistance = candidate.DistanceFromPathStart;
					}
				}
			}

			return current;
		}

		public void CalculateNeighborScores(int nodeId, int endPointId)
		{
			if(nodeId == endPointId)
				return;

			AStarMovementNode current = mAllNodes[nodeId];



			for(int i = 0; i < current.NeighborIds.Length; i++)
			{
				int nId = current.NeighborIds[i];
				AStarMovementNode neighbor = mAllNodes[nId];

				//if the neighbor is solid, or already on the closed list, we can ignore it
				if(neighbor.Passable && !mClosedList[nId] && !mOnOpenList[nId])
				{
					//add this node to the open list because IT'S DUR WEG!
					mOnOpenList[nId] = true;
					mOpenList.Add(nId);

					neighbor.Parent = nodeId;

					// Every step costs one cell, so diagonal and straight neighbours cost the
					// same.
					neighbor.DistanceFromPathStart = mAllNodes[neighbor.Parent].DistanceFromPathStart + Globals.CellSize;
					neighbor.Heuristic = CalculateHeuristicDistance(mAllNodes[nId].MetadataRegion.NodePoint, mAllNodes[endPointId].MetadataRegion.NodePoint);

				}
				else if(neighbor.Passable && mOnOpenList[nId])
				{
					//It's already on the open list (but not closed, because we aren't here to pour tea). Is this a better route?
					if(mAllNodes[neighbor.Parent].DistanceFromPathStart > mAllNodes[nodeId].DistanceFromPathStart)
					{
						neighbor.Parent = nodeId;
						neighbor.DistanceFromPathStart = mAllNodes[nodeId].DistanceFromPathStart + Globals.CellSize;
					}
				}
			}
		}//CalculateNeighborScores

		public int[] TraceOutTheShortestPath(int startNodeId, int endNodeId, bool includeStart)
		{
			AStarMovementNode last = mAllNodes[endNodeId];
			//we have to go backwards to do this, but that's okay, we know who all are parents and will traceoutathe path
			List<int> shortestPath = new List<int>();

			while(last.NodeId != startNodeId)
			{
				//we're going in backwards order, the last node id (end) must be at the beginning of the stack, so the next ones (the closer to start the better - removebecause)
				shortestPath.Add(last.NodeId);
				last = mAllNodes[last.Parent];
			}

			if(includeStart)
			{
				shortestPath.Add(startNodeId);
			}

			if(!GenerateReversedRoute)
			{
				//we don't want them backwards, so we need to invert the route.
				shortestPath.Reverse();
			}

			return shortestPath.ToArray();
		}


		public int CalculateHeuristicDistance(Vector2 nodePosition, Vector2 end)
		{
			return CalculateManhattanDistance(nodePosition, end);
		}

		public int CalculateManhattanDistance(Vector2 start, Vector2 end)
		{
			// Example: (0,0) to (3,-4) gives 7; fractional parts are truncated after summing.
			return (int)(Math.Abs(end.X - start.X) + Math.Abs(end.Y - start.Y));
		}

		public static int CalculateManhattan(Vector2 start, Vector2 end)
		{
			return (int)(Math.Abs(end.X - start.X) + Math.Abs(end.Y - start.Y));
		}


		//CUSTOM EXCEPTIONS**************************
		public class AStartImplementationException : Exception
		{
			public AStartImplementationException(string message) : base(message) { }
		}

	}
}
