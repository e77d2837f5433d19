/*
 * Models a line segment used as collision geometry and tests moving boxes against it. Line stores
 * two endpoints and caches slope, midpoint and a padded Boxagon2D. Refresh rebuilds those caches
 * and is called by the point-taking constructors, Offset and FlipHorizontal, but not by the
 * StartPoint and EndPoint setters, so code that sets points directly, as XmlSerializer does, must
 * call Refresh before using BoundingBox. CheckCollision moves a copy of a box by its relative
 * velocity, treats the segment as a wall or platform according to its normal, and fills a
 * CollisionResult telling whether the box will hit and how far to push it. AreSegmentsIntersecting
 * and GetIntersectionPt solve two-segment intersection parametrically.
 */
using System;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;


namespace CoreData2D
{
    public class Line
    {

		private static readonly Vector2 NormalBaseAxis = new Vector2(1.0f, 0.0f);
		/// <summary>
		/// A box whose bottom is at most this much greater than a platform's Y, or whose top is at
		/// most this much less than a ceiling's Y, still counts as on the approach side.
		/// </summary>
		private const int CollisionDistanceBuffer = 4;

		private Vector2 mStartPt;
		private Vector2 mEndPt;
        private Vector2 mCenter;

		/// <summary>
		/// Null until Refresh runs; the parameterless constructor leaves it null.
		/// </summary>
		private Boxagon2D mBoundingBox;

		/// <summary>
		/// Only stored and serialized; nothing in Line changes its geometry or caches based on it.
		/// </summary>
		private bool mIsStub;

		/// <summary>
		/// Rise over run, or 0 when run is 0, so a vertical segment reads the same as a horizontal
		/// one.
		/// </summary>
		private float mSlope;

        public Line()
        {
            mIsStub = true;

			mStartPt = Vector2.Zero;
			mEndPt = Vector2.Zero;
            mCenter = Vector2.Zero;
			mBoundingBox = null;
        }

        public Line(Vector2 start, Vector2 end)
        {
			mStartPt = start;
			mEndPt = end;
			mIsStub = false;
			mBoundingBox = null;

			Refresh();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="copyFromLine"></param>

        public Line(Line copyFromLine)
        {
            // The copy rebuilds its own caches, so it gets its own bounding box rather than
            // sharing the source's, and CopyArray relies on this for independent copies.
            mStartPt = copyFromLine.StartPoint;
            mEndPt = copyFromLine.EndPoint;
            mIsStub = copyFromLine.IsStub;

            Refresh();
        }

        public static Line[] CopyArray(Line[] srcArray)
        {
            Line[] returnVal = new Line[srcArray.Length];
            for (int index = 0; index < srcArray.Length; index++)
            {
                returnVal[index] = new Line(srcArray[index]);
            }

            return returnVal;
        }

		public void Refresh()
		{
			float rise = mEndPt.Y - mStartPt.Y;
			float run = mEndPt.X - mStartPt.X;

			if(run != 0)
                mSlope = rise/run;
			else
				mSlope = 0;
			
            // For (0,0) to (10,4) this gives slope 0.4, center (5,2), and a bounding box from
            // (-1,-1) to (11,5).
            float x = (mStartPt.X + mEndPt.X) / 2.0f;
            float y = (mStartPt.Y + mEndPt.Y) / 2.0f;

            mCenter = new Vector2(x, y);

            mBoundingBox = this.CreateBoundingBox();
		}

        /// <summary>
        /// Offsets the enitre line by a given translation
        /// </summary>
        /// <param name="offset"></param>
		public void Offset(Vector2 offset)
		{
           
            // Both ends move by the same amount, so the slope is unchanged while the center and
            // bounding box are rebuilt at the new place.
            this.mEndPt += offset;
            this.mStartPt += offset;

			Refresh();
		}

        [XmlIgnore()]
        public Vector2 Normal
        {
            get 
            {              
                return this.FindNormal();
            }
        }

        /// <summary>
        /// Computes the line normal
        /// </summary>
        /// <returns></returns>
        private Vector2 FindNormal()
        {   
            // The result is (end.Y - start.Y, start.X - end.X), the direction rotated a quarter
            // turn. For (0,0) to (10,0) it gives (0,-10), which points up on screen.
            float dx = mStartPt.X - mEndPt.X;
            float dy = mStartPt.Y - mEndPt.Y;

            // The result is not normalized, and its side depends on drawing direction: (10,0) to
            // (0,0) gives (0,10), (0,10) to (0,0) gives (-10,0), and (0,0) to (0,10) gives (10,0).
            // CheckCollision uses this to decide which side of a wall or platform blocks.
            return new Vector2(-dy, dx);
        }

        [XmlIgnore()]
        public Vector2 LeftMostPoint
        {
            get  
            {

                // Ties pick the start point here and in TopMostPoint, and the end point in
                // RightMostPoint and BottomMostPoint, so an axis-aligned segment still yields both
                // ends from each pair.
                if (mStartPt.X <= mEndPt.X)
                    return mStartPt;
                else
                    return mEndPt;
            
            }
        }

        [XmlIgnore()]
        public Vector2 RightMostPoint
        {
            get  
            {

                if (mEndPt.X >= mStartPt.X)
                    return mEndPt;
                else
                    return mStartPt;

            }
        }

        [XmlIgnore()]
        public Vector2 TopMostPoint
        {
            get  
            {

                if (mStartPt.Y <= mEndPt.Y)
                    return mStartPt;
                else
                    return mEndPt;

            }
        }

        [XmlIgnore()]
        public Vector2 BottomMostPoint
        {
            get  
            {

                if (mEndPt.Y >= mStartPt.Y)
                    return mEndPt;
                else
                    return mStartPt;

            }
        }



        /// <summary>
        /// Mirrors the line horizontally across a vertical mirror. Useful for when the parent container of the line changes direction (flipped).
        /// </summary>
        /// <param name="xOrigin">The x-origin of the mirror. (Or the x-value of the mirror)</param>
		public void FlipHorizontal(float xOrigin)
		{
			// Swapping before mirroring keeps the normal facing the same way relative to the
			// segment. Mirroring (0,0)-(10,0) about x = 20 gives (30,0)-(40,0), whose normal stays
			// (0,-10); without the swap it would be (40,0)-(30,0) with normal (0,10).
			Vector2 tmpPt = mStartPt;
			mStartPt = mEndPt;
			mEndPt = tmpPt;

			float dxStart = xOrigin - mStartPt.X;
			float dxEnd = xOrigin - mEndPt.X;
			mStartPt.X += dxStart * 2.0f;
			mEndPt.X += dxEnd * 2.0f;

			Refresh();
		}

        [XmlIgnore()]
        public float NormalAngle
        {
            get 
            {
                // Calcuate the angle between the normal and the x axis
                Vector2 normal = this.Normal;

                // If normalizing yields NaN, as a zero-length normal can, the angle falls back to
                // 0.
                normal.Normalize();

                // The angle is in radians between -π and π. For (0,0) to (10,0) the unit normal
                // (0,-1) gives -π/2, and FlippedNormalAngle gives +π/2.
                float returnVal = (float)System.Math.Atan2(normal.Y, normal.X);
                if(float.IsNaN(returnVal))
                    return 0.0f;

                return returnVal;
            }
        }

        [XmlIgnore()]
        public float FlippedNormalAngle
        {
            get
            {
                Vector2 normal = this.Normal;

                normal.X *= -1.0f;
                normal.Y *= -1.0f;

                normal.Normalize();

                float returnVal = (float)System.Math.Atan2(normal.Y, normal.X);
                if (float.IsNaN(returnVal))
                    return 0.0f;

                return returnVal;                
            }
        }

        /// <summary>
        /// Gets/Sets the start endpoint of the line segment
        /// </summary>
        [XmlElement("StartPoint")]
        public Vector2 StartPoint
        {
            get { return mStartPt; }
            set { mStartPt = value; }
        }

        /// <summary>
        /// Gets/Sets the end endpoint of the line segment
        /// </summary>
        [XmlElement("EndPoint")]
        public Vector2 EndPoint
        {
            get { return mEndPt; }
            set { mEndPt = value; }
        }

        /// <summary>
        /// Gets/Sets whether or not the line is 'empty' (StartPoint = EndPoint)
        /// </summary>
        [XmlAttribute("IsStub")]
        public bool IsStub
        {
            get { return mIsStub; }
            set { mIsStub = value; }
        }

        /// <summary>
        /// Gets the Slope of the line segment (Rise/Run)
        /// </summary>
        [XmlIgnore()]
        public float Slope
        {
            get { return mSlope; }
        }

        /// <summary>
        /// Gets the midpoint between the two endpoints of the line
        /// </summary>
        [XmlIgnore()]
        public Vector2 Center
        {
            get { return mCenter; }
        }

        /// <summary>
        /// Returns the minimum bounding Boxagon of the line
        /// </summary>
        [XmlIgnore()]
        public Boxagon2D BoundingBox
        {
            get { return mBoundingBox; }
        }

        #region Static Methods

        /// <summary>
        /// Checks if the box, moving at the given relative velocity, collides with the line
        /// </summary>
        /// <param name="collidingLine"></param>
        /// <param name="box"></param>
        /// <returns></returns>
        public static CollisionResult CheckCollision(Line collidingLine, Boxagon2D box, Vector2 relativeVelocity)
        {
            // The early exit below returns this unchanged: no hit, no overlap and no push.
            CollisionResult result = new CollisionResult();
            result.Intersecting = false;
            result.WillCollide = false;
            result.PushApartVector = Vector2.Zero;

            Boxagon2D predictedBox = new Boxagon2D(box);
            predictedBox.OffsetVertices(relativeVelocity);
            predictedBox.RegenerateVertices();

            // Check for bounding box intersection
            if (!Boxagon2D.Intersects(predictedBox, collidingLine.BoundingBox))
                return result;

            // Intersecting describes the current box, not the predicted one, and is set only past
            // the early exit, so a box overlapping the line while moving clear of it still reports
            // false.
            if (Boxagon2D.Intersects(box, collidingLine.BoundingBox))
            {
                // Ignore up boxes that are actually intersecting with a platform. It is a border case that needs to be taken care of.
                // But it should not be interpreted as a collision.
                if (collidingLine.Normal.X != 0 && collidingLine.Normal.Y < 0)
                    result.Intersecting = false;
                else
                    result.Intersecting = true;
            }

            float predMinX, predMaxX, lineMinX, lineMaxX, predMinY, predMaxY, lineMinY, lineMaxY;
            predMinX = predictedBox.BoundingBox.Min.X;
            predMaxX = predictedBox.BoundingBox.Max.X;
            lineMinX = collidingLine.LeftMostPoint.X;
            lineMaxX = collidingLine.RightMostPoint.X; ;
            predMinY = predictedBox.BoundingBox.Min.Y;
            predMaxY = predictedBox.BoundingBox.Max.Y;
            lineMinY = collidingLine.TopMostPoint.Y;
            lineMaxY = collidingLine.BottomMostPoint.Y;

            float deltaX = Boxagon2D.IntervalDistance(predMinX, predMaxX, lineMinX, lineMaxX);
            float deltaY = Boxagon2D.IntervalDistance(predMinY, predMaxY, lineMinY, lineMaxY);

            //Walls (normal not parallel to y-axis)
            if (collidingLine.Normal.X != 0 && collidingLine.Normal.Y == 0)
            {
                // Only exactly vertical segments get here, and only when the predicted box's Y
                // range overlaps the wall's. A sloped segment matches neither this branch nor the
                // platform branch, so it can set only Intersecting.
                if (deltaY < 0)
                {
                    //----->
                    if (relativeVelocity.X >= 0 && collidingLine.Normal.X < 0)
                    {
                        // The box is moving right into a wall whose normal faces -X, meaning a
                        // wall drawn from larger Y to smaller Y, and its left edge is not yet past
                        // the wall.
                        if (box.BoundingBox.Min.X <= collidingLine.Center.X)
                        {
                            if (predictedBox.BoundingBox.Max.X >= collidingLine.Center.X)
                            {
                                result.WillCollide = true;
                                // The predicted right edge ends one unit short of the wall: a wall
                                // at x = 100 and a predicted right edge of 105 give a push of -6,
                                // leaving the edge at 99.
                                result.PushApartVector = new Vector2(collidingLine.StartPoint.X - predictedBox.BoundingBox.Max.X - 1, 0);
                            }
                            else if (box.BoundingBox.Max.X > collidingLine.Center.X)
                            {
                                if (predictedBox.BoundingBox.Max.X >= collidingLine.Center.X)
                                {
                                    result.PushApartVector = new Vector2(deltaX, 0);
                                }
                            }
                        }
                    }
                    //<------
                    else if (relativeVelocity.X <= 0 && collidingLine.Normal.X > 0 && box.BoundingBox.Max.X >= collidingLine.Center.X && predictedBox.BoundingBox.Min.X < collidingLine.Center.X)
                    {
                        // This is the mirror case for a box moving left into a wall facing +X: a
                        // wall at x = 100 and a predicted left edge of 95 give +6, leaving the
                        // edge at 101.
                        result.WillCollide = true;
                        result.PushApartVector = new Vector2(collidingLine.StartPoint.X - predictedBox.BoundingBox.Min.X + 1, 0);
                    }
                } 
            }
            //Platforms (normal is parallel to the Y-Axis)
            else if (collidingLine.Normal.X == 0 && collidingLine.Normal.Y != 0)
            {
                // Only exactly horizontal segments get here, and only when the predicted box's X
                // range overlaps the segment's.
                if (deltaX < 0)
                {
                    //Downwards
                    if (relativeVelocity.Y >= 0 && collidingLine.Normal.Y < 0)
                    {
                        // Bug fix: Character could become unstable after hitting the ground if it used to be far away from a side platform
                        if (box.BoundingBox.Max.Y - CollisionDistanceBuffer <= collidingLine.Center.Y)
                        {
                            // This is a landing on a floor whose normal faces -Y, meaning a
                            // segment drawn toward larger X. Because of the +1, a box resting
                            // exactly on the line with zero velocity still gets WillCollide with a
                            // zero push.
                            if (predictedBox.BoundingBox.Max.Y + 1 >= collidingLine.Center.Y)
                            {
                                result.WillCollide = true;
                                // The predicted bottom ends exactly on the line: a line at y = 200
                                // and a predicted bottom of 205 give a push of -5.
                                result.PushApartVector = new Vector2(0, collidingLine.StartPoint.Y - predictedBox.BoundingBox.Max.Y);
                            }
                        }
                        else if (box.BoundingBox.Max.Y > collidingLine.Center.Y)
                        {
                            // A box whose bottom is more than the buffer but under 16 units past
                            // the floor is pushed by deltaY, and WillCollide stays false.
                            if (System.Math.Abs(collidingLine.Center.Y - box.BoundingBox.Max.Y) < 16)
                            {
                                if (predictedBox.BoundingBox.Max.Y >= collidingLine.Center.Y)
                                {
                                    result.PushApartVector = new Vector2(0, deltaY);
                                }
                            }
                        }
                    }
                    //Upwards
                    else if (relativeVelocity.Y <= 0 && collidingLine.Normal.Y > 0 && (box.BoundingBox.Min.Y + CollisionDistanceBuffer) >= collidingLine.Center.Y)
                    {
                        // This is a hit on a ceiling whose normal faces +Y, meaning a segment
                        // drawn toward smaller X.
                        if (predictedBox.BoundingBox.Min.Y - 1 < collidingLine.Center.Y)
                        {
                            result.WillCollide = true;

                            // The predicted top ends one unit past the line: a line at y = 100 and
                            // a predicted top of 92 give +9, leaving the top at 101.
                            result.PushApartVector = new Vector2(0, collidingLine.StartPoint.Y - predictedBox.BoundingBox.Min.Y + 1);
                        }
                        else if (box.BoundingBox.Min.Y < collidingLine.Center.Y)
                        {
                            // If the collidingLine is 16 pixels away from the surface of the predictedBox, then it means that it's either passing the surface or collding with
                            // the surface inside a single frame. Either way push the Box up to correct its position.

                            if(System.Math.Abs(collidingLine.Center.Y - box.BoundingBox.Min.Y) < 16)
                            {
                                if (predictedBox.BoundingBox.Min.Y <= collidingLine.Center.Y)
                                {
                                    result.PushApartVector = new Vector2(0, -deltaY);
                                }
                            }
                        }
                    }
                }
                
            }

            return result;
        }

        /// <summary>
        /// Solves p0_start + t·u = p1_start + s·v by Cramer's rule, where det is the cross product
        /// of u and v. Parallel, collinear and zero-length segments give det 0 and count as not
        /// intersecting, even when collinear segments overlap. Both parameters are checked
        /// inclusively, so segments that touch only at an endpoint do intersect.
        /// </summary>
        public static bool AreSegmentsIntersecting
            (Vector2 p0_start, Vector2 p0_end, Vector2 p1_start, Vector2 p1_end)
        {

            Vector2 u = Vector2.Zero;
            Vector2 v = Vector2.Zero;
            u.X = p0_end.X - p0_start.X;
            u.Y = p0_end.Y - p0_start.Y;
            v.X = p1_end.X - p1_start.X;
            v.Y = p1_end.Y - p1_start.Y;

            float s, t;
            float det = (-v.X * u.Y + u.X * v.Y);
            if (det == 0)
            {
                return false;
            }

            s = (-u.Y * (p0_start.X - p1_start.X) + u.X * (p0_start.Y - p1_start.Y)) / det;
            t = (v.X * (p0_start.Y - p1_start.Y) - v.Y * (p0_start.X - p1_start.X)) / det;
            if(s >= 0 && s <= 1 && t >=0 && t <= 1)
            {
                return true;
            }
            
            return false;
        }


        /// <summary>
        /// This runs the same test as AreSegmentsIntersecting and also returns the point. On a miss
        /// the point is Vector2.Zero, so only the bool tells a miss from a hit at the origin.
        /// </summary>
        public static bool GetIntersectionPt(Vector2 p0_start, Vector2 p0_end, Vector2 p1_start, Vector2 p1_end, out Vector2 intersectPt)
        {

            Vector2 u = Vector2.Zero;
            Vector2 v = Vector2.Zero;
            u.X = p0_end.X - p0_start.X;
            u.Y = p0_end.Y - p0_start.Y;
            v.X = p1_end.X - p1_start.X;
            v.Y = p1_end.Y - p1_start.Y;

            float s, t;
            float det = (-v.X * u.Y + u.X * v.Y);
            if (det == 0)
            {
                intersectPt = Vector2.Zero;
                return false;
            }

            s = (-u.Y * (p0_start.X - p1_start.X) + u.X * (p0_start.Y - p1_start.Y)) / det;
            t = (v.X * (p0_start.Y - p1_start.Y) - v.Y * (p0_start.X - p1_start.X)) / det;
            if(s >= 0 && s <= 1 && t >=0 && t <= 1)
            {
               
                // t runs along the first segment: (0,0)-(10,0) against (5,-5)-(5,5) gives det 100,
                // s = t = 0.5, and the point (5,0).
                intersectPt = new Vector2(p0_start.X + (t * u.X), p0_start.Y + (t * u.Y));

                return true;
            }
            
            intersectPt = Vector2.Zero;
            return false;
        }

        #endregion

        /// <summary>
        /// The extremes are padded by one unit on every side, so axis-aligned segments still get a
        /// box with area. For example, (0,5)-(10,5) gives corners (-1,4) and (11,6), listed
        /// top-left, top-right, bottom-right, bottom-left.
        /// </summary>
        public Boxagon2D CreateBoundingBox()
        {

            Vector2 topLeft = new Vector2(LeftMostPoint.X - 1, TopMostPoint.Y - 1);
            Vector2 bottomRight = new Vector2(RightMostPoint.X + 1, BottomMostPoint.Y + 1);
            Vector2 topRight = new Vector2(bottomRight.X, topLeft.Y);
            Vector2 bottomLeft = new Vector2(topLeft.X, bottomRight.Y);

            return new Boxagon2D(new Vector2[]{ topLeft, topRight, bottomRight, bottomLeft });

        }

	}

	/*
	 * =================================================
	 *  Collision Component Stucts
	 * =================================================
	 */

    public struct CollisionResult
    {
        public bool WillCollide;
        public bool Intersecting;

        /// <summary>
        /// This is the offset CheckCollision computes to move the predicted box off the line; it
        /// stays zero when no correction applies.
        /// </summary>
        public Vector2 PushApartVector;        

        /// <summary>
        /// CheckCollision writes neither this field nor the flags; Reset clears the flags but
        /// leaves this field as it was.
        /// </summary>
        public Boxagon2D.RelativePosition LastRelativePosition;

        public UInt32 Flags;
        public UInt32 Flags2;

        public void Reset()
        {
            this.WillCollide = false;
            this.Intersecting = false;

            this.PushApartVector = Vector2.Zero;
            
            this.Flags = 0;
            this.Flags2 = 0;

        }
    }
}
