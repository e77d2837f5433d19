/*
 * Builds, for one named animation of a sprite sheet, the source rectangle of every frame plus
 * per-frame collision, hit and attack boxes, center points, hot spots and mount lines, each in a
 * normal and a horizontally mirrored form. The constructor runs GenerateAnimationRects once; it
 * reads the animation's XML description, converts each non-stub entry, mirrors a copy across the
 * cell's vertical midline, then shifts both so they are relative to that frame's center point.
 * Stub entries become placeholders, so every per-frame array holds one entry per frame and index i
 * means frame i.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CoreData2D
{
	public class NPAnimation
	{
		private string mAnimationName;
		private SpriteSheet mSpriteSheet;
		private NPAnimationInfoXML mAnimationInfo;
		private Rectangle[] mCellBoxes;
		private Boxagon2D[] mCollisionBoxes;
		private Boxagon2D[] mHitBoxes;
		private Boxagon2D[] mAttackBoxes;
		private Vector2[] mCenterSpots;
		private Vector2[] mHotSpots;
		private Line[] mMountVectors;
		private Boxagon2D[] mFlippedCollisionBoxes;
		private Boxagon2D[] mFlippedHitBoxes;
		private Boxagon2D[] mFlippedAttackBoxes;
		private Vector2[] mFlippedCenterSpots;
		private Vector2[] mFlippedHotSpots;
		private Line[] mFlippedMountVectors;

		/// <summary>
		/// Always at 0,0; only its size, taken from the sheet's cell width and height, carries
		/// information.
		/// </summary>
		private Rectangle mDestinationRect;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="spriteSheet">The SpriteSheet to use for drawing and animating</param>
		/// <param name="animationName">Name of the animation stored within the SpriteSheet data</param>
		public NPAnimation( SpriteSheet spriteSheet, string animationName )
		{
			mSpriteSheet = spriteSheet;
			mAnimationName = animationName;
			mAnimationInfo = null;
			// Throws NPException when the sheet has no animation with this name.
			GenerateAnimationRects();
		}

		/// <summary>
		/// Shifts the box along X by the negative sum of its min-edge and max-edge distances from
		/// xOrigin, relative to xOrigin. Example: min 2, max 6, origin 8 gives dx = 6 + 2 = 8.
		/// </summary>
		private void FakeFlipBoxagon( Boxagon2D box, float xOrigin )
		{
			float dxMin = box.BoundingBox.Min.X - xOrigin;
			float dxMax = box.BoundingBox.Max.X - xOrigin;
			float dx = -dxMin - dxMax;
			Vector2 pos = new Vector2( dx, 0f );
			box.OffsetVertices( pos );
		}

		/// <summary>
		/// Background function to create all the drawing rectangles for each frame, 
		/// using the information in AnimationInfo
		/// </summary>
		protected void GenerateAnimationRects()
		{
			// A null lookup result means the name is unknown and leads to the NPException in the
			// else branch.
			mAnimationInfo = mSpriteSheet.AnimationInfo[mAnimationName];
			if( mAnimationInfo != null )
			{
  			  mDestinationRect = new Rectangle( 0, 0,
				mSpriteSheet.AnimationInfo.CellWidth,
				mSpriteSheet.AnimationInfo.CellHeight );

			 mCellBoxes = new Rectangle[mAnimationInfo.Frames];
			
			// Find out how many rows and columns we have
			int rows = mAnimationInfo.Row * mSpriteSheet.AnimationInfo.CellHeight + 1
				// Plus one pixel of MARGIN for each preceding row
				+ mAnimationInfo.Row;
			
			// rows holds a Y pixel coordinate and cols an X pixel coordinate: cells follow a
			// one-pixel border and one-pixel gaps, so with 32-pixel cells Row 2 gives y = 2*32 + 1
			// + 2 = 67, and Column 1 at frame 0 gives x = 32 + 1 + 1 = 34.
			int cols = 0;
			// Frames of one animation run left to right along a single row, starting at Column.
			for( int i = 0; i < mCellBoxes.Length; i++ )
			{
				cols = (mAnimationInfo.Column + i) * mSpriteSheet.AnimationInfo.CellWidth + 1
					// Plus one pixel of MARGIN for each preceding column
					+ ( mAnimationInfo.Column + i );
				mCellBoxes[i] = new Rectangle( cols, rows,
					mSpriteSheet.AnimationInfo.CellWidth,
					mSpriteSheet.AnimationInfo.CellHeight );
			}

			// Each list gets exactly one entry per frame, real or placeholder, so the arrays built
			// from them stay index-aligned with mCellBoxes.
			List<Boxagon2D> listCollisionNormal = new List<Boxagon2D>();
			List<Boxagon2D> listHitNormal = new List<Boxagon2D>();
			List<Boxagon2D> listAttackNormal = new List<Boxagon2D>();
			List<Vector2> listCenterNormal = new List<Vector2>();
			List<Vector2> listHotSpotsNormal = new List<Vector2>();
			List<Line> listMountsNormal = new List<Line>();
			List<Boxagon2D> listCollisionFlipped = new List<Boxagon2D>();
			List<Boxagon2D> listHitFlipped = new List<Boxagon2D>();
			List<Boxagon2D> listAttackFlipped = new List<Boxagon2D>();
			List<Vector2> listCenterFlipped = new List<Vector2>();
			List<Vector2> listHotSpotsFlipped = new List<Vector2>();
			List<Line> listMountsFlipped = new List<Line>();
			// Retrieve the data from the AnimationInfo.  This data normally is
			// for the collision of each frame.
			for( int i = 0; i < mCellBoxes.Length; i++ )
			{
				// Frame i must exist in all six per-frame lists of the animation info or the
				// indexing throws; TruncateOrPadStubData keeps them at Frames entries. Without a
				// center point the normal offset is zero and the flipped offset shifts left by
				// Width - 1.
				Vector2 centerOffsetNormal = Vector2.Zero;
				Vector2 centerOffsetFlipped = new Vector2( -(mCellBoxes[i].Width - 1), 0f );
				if( !mAnimationInfo.CenterPoints[i].IsStub )
				{
					Vector2 normalCenterPt = mAnimationInfo.CenterPoints[i].ConvertToVector2();
					Vector2 flippedCenterPt = normalCenterPt;
					// Mirrors X across the cell midline: x' = x + 2(W/2 - x) = W - x, so in a
					// 32-pixel cell a center at x = 10 becomes 22.
					float dCenterX = mCellBoxes[i].Width / 2f - flippedCenterPt.X;
					flippedCenterPt.X += dCenterX * 2f;
					// Later shapes add these negated centers, making the center point the origin
					// of every box, hot spot and mount in this frame.
					centerOffsetNormal = -normalCenterPt;
					centerOffsetFlipped = -flippedCenterPt;
					listCenterNormal.Add( normalCenterPt );
					listCenterFlipped.Add( flippedCenterPt );
				}
				else
				{
					listCenterNormal.Add( Vector2.Zero );
					listCenterFlipped.Add( new Vector2( mCellBoxes[i].Width-1, 0f ) );
				}
				if( !mAnimationInfo.HotSpots[i].IsStub )
				{
					Vector2 normalHotSpot = mAnimationInfo.HotSpots[i].ConvertToVector2();
					Vector2 flippedHotSpot = normalHotSpot;
					// Mirrored the same way, then made relative to the matching center: with W =
					// 32, center 10 and hot spot 14, the normal X is 4 and the flipped X is (32 -
					// 14) - 22 = -4.
					float hsCenterX = mCellBoxes[i].Width / 2f - flippedHotSpot.X;
					flippedHotSpot.X += hsCenterX * 2f;

					normalHotSpot += centerOffsetNormal;
					flippedHotSpot += centerOffsetFlipped;

					listHotSpotsNormal.Add( normalHotSpot );
					listHotSpotsFlipped.Add( flippedHotSpot );
				}
				else
				{ // If we don't have any hotspots, use center point
					listHotSpotsNormal.Add( Vector2.Zero );
					listHotSpotsFlipped.Add( Vector2.Zero );
				}
				if( !mAnimationInfo.CollisionBoxes[i].IsStub )
				{
					Boxagon2D normalBoxagon =
						mAnimationInfo.CollisionBoxes[i].ConvertToBoxagon();
					Boxagon2D flippedBoxagon =
						new Boxagon2D( normalBoxagon );
					// Mirrors the box in terms of pixel-based width
					FakeFlipBoxagon( flippedBoxagon, mCellBoxes[i].Width / 2f );
					// Align the boxes with the center point
					normalBoxagon.OffsetVertices( centerOffsetNormal );
					flippedBoxagon.OffsetVertices( centerOffsetFlipped );

					// By default, make them boxes instead
					normalBoxagon.Mode = Boxagon2D.BoxMode.Box;
					// Only collision boxes are switched to Box mode; hit and attack boxes keep the
					// mode ConvertToBoxagon gives them.
					flippedBoxagon.Mode = Boxagon2D.BoxMode.Box;

					normalBoxagon.RegenerateVertices();
					flippedBoxagon.RegenerateVertices();

					listCollisionNormal.Add( normalBoxagon );
					listCollisionFlipped.Add( flippedBoxagon );
				}
				else
				{ // Just a stub, no collision
					listCollisionNormal.Add( new Boxagon2D() );
					listCollisionFlipped.Add( new Boxagon2D() );
				}

				// Store hit box
				if( !mAnimationInfo.HitBoxes[i].IsStub )
				{
					Boxagon2D normalBox = mAnimationInfo.HitBoxes[i].ConvertToBoxagon();
					Boxagon2D flippedBox = new Boxagon2D( normalBox );
					FakeFlipBoxagon( flippedBox, mCellBoxes[i].Width / 2f );
		
					normalBox.OffsetVertices( centerOffsetNormal );
					flippedBox.OffsetVertices( centerOffsetFlipped );
		
					normalBox.RegenerateVertices();
					flippedBox.RegenerateVertices();

					listHitNormal.Add( normalBox );
					listHitFlipped.Add( flippedBox );
				}
				else
				{
					listHitNormal.Add( new Boxagon2D() );
					listHitFlipped.Add( new Boxagon2D() );
				}

				// Store attack box
				if( !mAnimationInfo.AttackBoxes[i].IsStub )
				{
					Boxagon2D normalBox = mAnimationInfo.AttackBoxes[i].ConvertToBoxagon();
					Boxagon2D flippedBox = new Boxagon2D( normalBox );
					FakeFlipBoxagon( flippedBox, mCellBoxes[i].Width / 2f );

					normalBox.OffsetVertices( centerOffsetNormal );
					flippedBox.OffsetVertices( centerOffsetFlipped );

					normalBox.RegenerateVertices();
					flippedBox.RegenerateVertices();

					listAttackNormal.Add( normalBox );
					listAttackFlipped.Add( flippedBox );
				}
				else
				{
					listAttackNormal.Add( new Boxagon2D() );
					listAttackFlipped.Add( new Boxagon2D() );
				}

				// Mounts
				if( !mAnimationInfo.Mounts[i].IsStub )
				{
					Line normalLine = new Line( mAnimationInfo.Mounts[i] );
					Line flippedLine = new Line( normalLine );
					// Lines are mirrored with their own FlipHorizontal around the cell midline
					// rather than FakeFlipBoxagon.
					flippedLine.FlipHorizontal( mCellBoxes[i].Width / 2f );
					normalLine.Offset( centerOffsetNormal );
					flippedLine.Offset( centerOffsetFlipped );

					listMountsNormal.Add( normalLine );
					listMountsFlipped.Add( flippedLine );
				}
				else
				{
					listMountsNormal.Add( new Line() );
					listMountsFlipped.Add( new Line() );
				}

			} // End of for loop

			mCollisionBoxes = listCollisionNormal.ToArray();
			mHitBoxes = listHitNormal.ToArray();
			mAttackBoxes = listAttackNormal.ToArray();
			mHotSpots = listHotSpotsNormal.ToArray();
			mCenterSpots = listCenterNormal.ToArray();
			mMountVectors = listMountsNormal.ToArray();
			mFlippedCollisionBoxes = listCollisionFlipped.ToArray();
			mFlippedHitBoxes = listHitFlipped.ToArray();
			mFlippedAttackBoxes = listAttackFlipped.ToArray();
			mFlippedHotSpots = listHotSpotsFlipped.ToArray();
			mFlippedCenterSpots = listCenterFlipped.ToArray();
			mFlippedMountVectors = listMountsFlipped.ToArray();
			} // End of if on animationInfo being non-null
			else
			{
				// The message is Errors.AnimationNotFound followed by the missing name;
				// NPException's message constructor also writes it to the console.
				throw new NPException(
					Errors.AnimationNotFound + mAnimationName );
			}
		}
		#region Properties
		public Rectangle DestinationRectNormal
		{
			get { return mDestinationRect; }
		}

		public NPAnimationInfoXML AnimationInfo
		{
			get { return mAnimationInfo; }
		}

		/// <summary>
		/// These properties return the internal arrays themselves, so a caller that assigns an
		/// element changes this animation's data.
		/// </summary>
		public Boxagon2D[] CollisionBoxes
		{
			get { return mCollisionBoxes; }
		}

		public Boxagon2D[] HitBoxes
		{
			get{ return mHitBoxes; }
		}

		public Boxagon2D[] AttackBoxes
		{
			get { return mAttackBoxes; }
		}

		public Vector2[] HotSpots
		{
			get { return mHotSpots; }
		}
		
		public Vector2[] Centers
		{
			get { return mCenterSpots; }
		}

		public Line[] MountVectors
		{
			get { return mMountVectors; }
		}

		/// <summary>
		/// Flipped arrays share indices with their normal counterparts: FlippedCollisionBoxes[i] is
		/// the mirror of CollisionBoxes[i].
		/// </summary>
		public Boxagon2D[] FlippedCollisionBoxes
		{
			get { return mFlippedCollisionBoxes; }
		}

		public Boxagon2D[] FlippedHitBoxes
		{
			get { return mFlippedHitBoxes; }
		}

		public Boxagon2D[] FlippedAttackBoxes
		{
			get { return mFlippedAttackBoxes; }
		}

		public Vector2[] FlippedHotSpots
		{
			get { return mFlippedHotSpots; }
		}

		public Vector2[] FlippedCenters
		{
			get { return mFlippedCenterSpots; }
		}

		public Line[] FlippedMountVectors
		{
			get { return mFlippedMountVectors; }
		}

		public Texture2D SpriteTexture
		{
			get { return mSpriteSheet.Texture; }
		}

		public SpriteSheet SourceSpriteSheet
		{
			get { return mSpriteSheet; }
		}

		/// <summary>
		/// Source rectangles in the sprite texture, one per frame, in frame order.
		/// </summary>
		public Rectangle[] CellBoxes
		{
			get { return mCellBoxes; }
		}
		#endregion
	} // End of NPAnimation class
} // End of CoreData2D namespace
