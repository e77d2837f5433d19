/*
 * Holds one node of an A* search graph built from a metadata region. It keeps fixed graph data
 * (region, position, id, neighbor ids and passability) plus per-search scratch values. A search
 * fills in the heuristic, the distance from start, the extra weight and the parent id.
 * ClearAlgoInfo resets those values so the same node can be reused by the next search.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Manticore.Objects;

namespace Manticore.Movement
{
	public class AStarMovementNode
	{
		#region Path Finding Information

		private int			mHeuristicValue			= 0;
		private int			mDistanceFromPathStart	= 0;
		private int			mParentId				= 0;
		private int			mAdditionalWeight		= 0;
	
		#endregion

		#region Master Node Information

		private Vector2		mPosition				= new Vector2(0, 0);	
		private MetadataRegion			mMetadataRegion	= null;
		private bool		mPassable				= false;
		private int			mNodeId					= -1;

		#endregion

		private int[]		mNeighborIds			= null;

		public Vector2 Position
		{
			get { return mPosition; }
			set { mPosition = value; }
		}

		/// <summary>
		/// Only the heuristic plus the distance from start; AdditionalWeight is not included. For
		/// example, a heuristic of 5 and a distance of 12 give 17.
		/// </summary>
		public int TotalMoveCost
		{
			get { return mHeuristicValue + mDistanceFromPathStart; }
		}

		public int NodeId
		{
			get { return mNodeId; }
			set { mNodeId = value; }
		}

		public int[] NeighborIds
		{
			get { return mNeighborIds; }
			set { mNeighborIds = value; }
		}


		public AStarMovementNode( MetadataRegion region, System.Collections.Generic.Dictionary<int, int> neighborIds, int nodeId )
		{
			InitializeNode( region, neighborIds, nodeId );
		}

		/// <summary>
		/// The region must not be null, since its NodePoint becomes the position. Only the
		/// dictionary's values are kept as neighbor ids, and a null dictionary leaves the node with
		/// no neighbor array.
		/// </summary>
		private void InitializeNode( MetadataRegion region, Dictionary<int, int> neighborIds, int nodeId )
		{
			mMetadataRegion = region;
			mPassable = true;
			// Pull only the values from the dictionary
			if ( neighborIds != null )
				mNeighborIds = neighborIds.Values.ToArray();
			else
				mNeighborIds = null;

			mNodeId = nodeId;
			mPosition = region.NodePoint;

			InitializeAlgoSpecificValues();
		}



		private void InitializeAlgoSpecificValues()
		{
			mDistanceFromPathStart = 0;
			mHeuristicValue = 0;
			mAdditionalWeight = 0;
			// -1 marks no parent; the constructor path overwrites the field initializer of 0 with
			// this value.
			mParentId = -1;
		}

		public MetadataRegion MetadataRegion
		{
			get { return mMetadataRegion; }
		}

		public int Heuristic
		{
			get { return mHeuristicValue; }
			set { mHeuristicValue = value; }
		}

		public bool Passable
		{
			get { return mPassable; }
			set { mPassable = value; }
		}

		public int DistanceFromPathStart
		{
			get { return mDistanceFromPathStart; }
			set { mDistanceFromPathStart = value; }
		}

		public int AdditionalWeight
		{
			get { return mAdditionalWeight; }
			set { mAdditionalWeight = value; }
		}

		public int Parent
		{
			get { return mParentId; }
			set { mParentId = value; }
		}

		internal void ClearAlgoInfo()
		{
			InitializeAlgoSpecificValues();
		}
	}
}
