/*
 * Describes one animation for XML: its name, frame count, speed and loop values, grid row and
 * column, and six per-frame lists of boxes, points and mount lines. Frames is the length every
 * list is meant to have; TruncateOrPadStubData cuts longer lists down and pads shorter ones with
 * stub entries, so code reading frame i, such as NPAnimation and NPSpriteSheetXML.Save, finds an
 * entry in each list. The lists stay null after construction until CreateStubData or a property
 * setter supplies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CoreData2D
{
	/// <summary>
	/// A serializable class containing all the information for a single
	/// animation (as defined in the source file).  Serializable to/from
	/// XML.
	/// </summary>
	public class NPAnimationInfoXML
	{
		private string mName;
		private int mFrames;
		private int mSpeed;
		private int mLoop;
		private int mRow;
		private int mCol;
		private List<Boxagon2DXMLWrapper> mCollisionBoxes;
		private List<Boxagon2DXMLWrapper> mAttackBoxes;
		private List<Boxagon2DXMLWrapper> mHitBoxes;
		private List<XmlVector2> mCenterSpots;
		private List<XmlVector2> mHotSpots;
		private List<Line> mMounts;

		/// <summary>
		/// Defaults to one frame at row 0, column 0, with all per-frame lists left null.
		/// </summary>
		public NPAnimationInfoXML()
		{
			mName = string.Empty;
			mFrames = 1;
			mSpeed = 1;
			mLoop = 0;
			mRow = 0;
			mCol = 0;
		}


		/// <summary>
		/// Replaces all six lists with empty ones and pads each to Frames stub entries, discarding
		/// any data already held.
		/// </summary>
		public void CreateStubData()
		{
			mCollisionBoxes = new List<Boxagon2DXMLWrapper>();
			mAttackBoxes = new List<Boxagon2DXMLWrapper>();
			mHitBoxes = new List<Boxagon2DXMLWrapper>();
			mCenterSpots = new List<XmlVector2>();
			mHotSpots = new List<XmlVector2>();
			mMounts = new List<Line>();
			TruncateOrPadStubData();
		}

		/// <summary>
		/// Needs all six lists non-null; run it again after changing Frames to bring the lists back
		/// in line.
		/// </summary>
		public void TruncateOrPadStubData()
		{ // Remove out of range data, and add stub data to fill vectors
			TrimOrStubBoxagonList( mCollisionBoxes );
			TrimOrStubBoxagonList( mAttackBoxes );
			TrimOrStubBoxagonList( mHitBoxes );
			TrimOrStubVector2List( mCenterSpots );
			TrimOrStubVector2List( mHotSpots );
			TrimOrStubLineList( mMounts );
		}

		/// <summary>
		/// Removing repeatedly at index Frames drops the tail: with Frames 3 and 5 lines, index 3
		/// is removed twice, leaving 3. With Frames 0 every entry goes.
		/// </summary>
		private void TrimOrStubLineList( List<Line> list )
		{ // Remove out of range data, and add stub data to fill vectors
			if( list.Count > mFrames )
			{
				int lastIndex = mFrames;
				while( lastIndex < list.Count )
				{
					list.RemoveAt( lastIndex );
				}
			}
			else
			{ // Add vector stubs to make it all even
				if( list.Count < mFrames )
				{
					int missing = mFrames - list.Count;
					for( int i = 0; i < missing; i++ )
					{
						list.Add( new Line() );
					}
				}
			}
		}

		/// <summary>
		/// Pads with default Boxagon2DXMLWrapper objects, whose IsStub is true, so NPAnimation
		/// treats those frames as having no box.
		/// </summary>
		private void TrimOrStubBoxagonList( List<Boxagon2DXMLWrapper> list )
		{ // Remove out of range data, and add stub data to fill vectors
			if( list.Count > mFrames )
			{
				int lastIndex = mFrames;
				while( lastIndex < list.Count )
				{
					list.RemoveAt( lastIndex );
				}
			}
			else
			{ // Add vector stubs to make it all even
				if( list.Count < mFrames )
				{
					int missing = mFrames - list.Count;
					for( int i = 0; i < missing; i++ )
					{
						list.Add( new Boxagon2DXMLWrapper() );
					}
				}
			}
		}

		/// <summary>
		/// Pads with default XmlVector2 objects, which are stubs at (0, 0).
		/// </summary>
		private void TrimOrStubVector2List( List<XmlVector2> list )
		{
			if( list.Count > mFrames )
			{
				int lastIndex = mFrames;
				while( lastIndex < list.Count )
				{
					list.RemoveAt( lastIndex );
				}
			}
			else
			{ // Add vector stubs to make it all even
				if( list.Count < mFrames )
				{
					int missing = mFrames - list.Count;
					for( int i = 0; i < missing; i++ )
					{
						list.Add( new XmlVector2() );
					}
				}
			}
		}

		#region Properties
		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string Name
		{
			set { mName = value; }
			get { return mName; }
		}

		/// <summary>
		/// Setting Frames does not resize the lists; TruncateOrPadStubData must run afterwards.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Frames")]
		public int Frames
		{
			set { mFrames = value; }
			get { return mFrames; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Speed")]
		public int Speed
		{
			set { mSpeed = value; }
			get { return mSpeed; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Loop")]
		public int Loop
		{
			set { mLoop = value; }
			get { return mLoop; }
		}

		/// <summary>
		/// Row and Column are grid cell indices in the sprite sheet; NPAnimation turns them into
		/// pixel positions.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("Row")]
		public int Row
		{
			set { mRow = value; }
			get { return mRow; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute("Column")]
		public int Column
		{
			set { mCol = value; }
			get { return mCol; }
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("CollisionBox")]
		[System.Xml.Serialization.XmlArrayAttribute("CollisionBoxes")]
		public List<Boxagon2DXMLWrapper> CollisionBoxes
		{
			set { mCollisionBoxes = value; }
			get { return mCollisionBoxes; }
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("AttackBox")]
		[System.Xml.Serialization.XmlArrayAttribute("AttackBoxes")]
		public List<Boxagon2DXMLWrapper> AttackBoxes
		{
			set { mAttackBoxes = value; }
			get { return mAttackBoxes; }
		}

		[System.Xml.Serialization.XmlArrayItemAttribute("HitBox")]
		[System.Xml.Serialization.XmlArrayAttribute("HitBoxes")]
		public List<Boxagon2DXMLWrapper> HitBoxes
		{
			set { mHitBoxes = value; }
			get { return mHitBoxes; }
		}

		[System.Xml.Serialization.XmlArrayAttribute("Centers")]
		[System.Xml.Serialization.XmlArrayItemAttribute("Center")]
		public List<XmlVector2> CenterPoints
		{
			set { mCenterSpots = value; }
			get { return mCenterSpots; }
		}
		
		[System.Xml.Serialization.XmlArrayItemAttribute("HotSpot")]
		[System.Xml.Serialization.XmlArrayAttribute("HotSpots")]
		public List<XmlVector2> HotSpots
		{
			set { mHotSpots = value; }
			get { return mHotSpots; }
		}

		[System.Xml.Serialization.XmlArrayItemAttribute( "Line" )]
		[System.Xml.Serialization.XmlArrayAttribute( "Mounts" )]
		public List<Line> Mounts
		{
			set { mMounts = value; }
			get { return mMounts; }
		}
		#endregion
	} // End of NPAnimationInfoXML class
} // End of CoreData2D namespace
