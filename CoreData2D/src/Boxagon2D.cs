/*
 * Models a 2D convex shape for collision tests. It keeps base vertices in local space plus a
 * rotation and a position. RegenerateVertices turns these into world-space transformed vertices,
 * then rebuilds the edge vectors and the axis-aligned bounding box from them, so every setter that
 * changes rotation, position or base vertices calls it. The static tests read only the transformed
 * vertices, edges and bounding box. Separating-axis tests project both shapes onto every edge
 * normal, and CheckCollision_StaticSAT also sweeps one shape by a relative velocity to predict a
 * hit and a push-apart vector.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

namespace CoreData2D
{
    /// <summary>
    /// Responsible for check collision detection.
    /// </summary>
    public class Boxagon2D
    {
        /// <summary>
        /// Deep-copies each element by building a default shape and calling CopyFrom. Each copy
        /// gets its own cloned base vertex array and regenerated transformed data, so moving a copy
        /// leaves the source untouched.
        /// </summary>
        public static Boxagon2D[] CopyArray(Boxagon2D[] srcArray)
        {
            Boxagon2D[] destArray = new Boxagon2D[srcArray.Length];

            for (int i = 0; i < srcArray.Length; i++)
            {
                destArray[i] = new Boxagon2D();
                destArray[i].CopyFrom(srcArray[i]);
            }

            return destArray;
        }

        // Mode to operate in
        public enum BoxMode
        {
            Polygon,
            Box
        }

        public enum RelativePosition
        {
            Above,
            Below,
            Left,
            Right,
            IDunno
        }

        #region Variables

        /// <summary>
        /// Readonly marker whose components are both positive infinity.
        /// </summary>
        readonly Vector2 NullVector = new Vector2(float.PositiveInfinity, float.PositiveInfinity);

        //Variables
        Vector2[] mVertices;
        /// <summary>
        /// Edge i runs from transformed vertex i to vertex i+1, and the last edge wraps back to
        /// vertex 0. The array is null until BuildEdges runs.
        /// </summary>
        Vector2[] mEdges;
        /// <summary>
        /// World-space vertices: each base vertex is rotated about the local origin by mRotation,
        /// then offset by mPosition. It must stay the same length as mVertices.
        /// </summary>
        Vector2[] mTransformedVertices;
        Vector2 mPosition;

        /// <summary>
        /// Chooses the CheckCollision path. The copy constructors do not set it, so a copied shape
        /// keeps the enum default, Polygon.
        /// </summary>
        BoxMode mMode;

        /// <summary>
        /// Axis-aligned box around the transformed vertices with z fixed at 0. Until the first
        /// regenerate it is the default struct with Min equal to Max, and the intersection tests
        /// treat that as an empty shape.
        /// </summary>
        BoundingBox mBoundBox;

        /// <summary>
        /// Stored in radians. Angle converts to and from degrees.
        /// </summary>
        float mRotation;

        #endregion

        public Boxagon2D()
        {
            // make sure there is atleast one vertex
            mRotation = 0f;
            mPosition = Vector2.Zero;
            mMode = BoxMode.Polygon;
            // A single vertex at the origin keeps Center, TransformedCenter and the bounding-box
            // loop from dividing by zero or running over an empty array. No edges or bounding box
            // are built here.
            mVertices = new Vector2[1] { Vector2.Zero };            
            mTransformedVertices = new Vector2[mVertices.Length];
        }

        public Boxagon2D(Vector2[] vertices) : this()
        {
            // Arrays with two or fewer vertices are ignored, and the single default vertex stays.
            // The caller's array is stored by reference, so later changes to it show up at the
            // next regenerate.
            if (vertices != null && vertices.Length > 2)
            {
                mVertices = vertices;
                mTransformedVertices = new Vector2[vertices.Length];
                mEdges = new Vector2[vertices.Length];
                RegenerateVertices();
            }
        }

        /// <summary>
        /// Does not chain to the default constructor. CopyFrom sets vertices, rotation and
        /// position, while the mode keeps its enum default.
        /// </summary>
        public Boxagon2D(Boxagon2D copyFromBox)
        {
            CopyFrom(copyFromBox);
        }

        /// <summary>
        /// Copies the source and then pushes every vertex outward by inflateFactor on each axis;
        /// see InflateBoxagon.
        /// </summary>
        public Boxagon2D(Boxagon2D copyFromBox, int inflateFactor)
        {
            CopyFrom(copyFromBox, inflateFactor);
        }

        /// <summary>
        /// Scans for the per-axis minimum and maximum. An empty array would leave Min at
        /// float.MaxValue and Max at float.MinValue.
        /// </summary>
        protected void UpdateBoundingBox(Vector2[] verts)
        {
            // build the bounding box
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0);
            Vector3 max = new Vector3(float.MinValue, float.MinValue, 0);
            Vector2 currVec;

            for (int i = 0; i < verts.Length; i++)
            {
                currVec = verts[i];
                if (min.X > currVec.X) { min.X = currVec.X; }
                if (max.X < currVec.X) { max.X = currVec.X; }
                if (min.Y > currVec.Y) { min.Y = currVec.Y; }
                if (max.Y < currVec.Y) { max.Y = currVec.Y; }
            }

            mBoundBox.Max = max;
            mBoundBox.Min = min;
        }

        /// <summary>
        /// Mirrors the base vertices across the vertical line x = xOrigin, then regenerates. For
        /// example, with xOrigin 10 a vertex at x 4 has length 6 and moves to x 16. Vertex winding
        /// is reversed by the mirror.
        /// </summary>
        public void FlipHorizontally(float xOrigin)
        {
            float length;

            for (int i = 0; i < mVertices.Length; i++)
            {
                length = xOrigin - mVertices[i].X;
                mVertices[i].X += length * 2;
            }

            RegenerateVertices();
        }

        /// <summary>
        /// Same as FlipHorizontally but across the horizontal line y = yOrigin: a vertex at y 3
        /// with yOrigin 5 moves to y 7.
        /// </summary>
        public void FlipVertically(float yOrigin)
        {
            float length;

            for (int i = 0; i < mVertices.Length; i++)
            {
                length = yOrigin - mVertices[i].Y;
                mVertices[i].Y += length * 2;
            }

            RegenerateVertices();
        }

        /// <summary>
        /// Only shifts base vertices. Transformed vertices, edges and the bounding box stay stale
        /// until RegenerateVertices or a setter that calls it runs.
        /// </summary>
        public void OffsetVertices(Vector2 offset)
        {
            for (int i = 0; i < mVertices.Length; i++)
            {
                mVertices[i] = new Vector2(mVertices[i].X + offset.X, mVertices[i].Y + offset.Y);
            }
        }       

        //Create projection between axis and other shape
        public static void ProjectPolygon(Vector2 axis, Boxagon2D boxagon, ref float min, ref float max)
        {
            //To project a point on an axis use the dot product
            float d;
            // Seeds min and max with the projection of transformed vertex 0, so the interval
            // starts valid even before the loop. The loop then widens it over every transformed
            // vertex.
            Vector2 first = boxagon[0];
            Vector2.Dot(ref axis, ref first, out d);
            min = max = d;
            int i = 0;
            Vector2 vec;
            for (i = 0; i < boxagon.TransformedVertices.Length; i++)
            {
                vec = boxagon[i];
                Vector2.Dot(ref vec, ref axis, out d);
                if (d < min)
                    min = d;
                else
                    if (d > max)
                        max = d;
            }
        }

        //Calculates distance between 2 intervals
        public static float IntervalDistance(float minA, float maxA, float minB, float maxB)
        {
            // Returns the gap between intervals A and B: positive when they are apart, zero when
            // they touch, negative by the overlap amount when they overlap. For example, A=[0,5]
            // and B=[7,10] give 7-5=2, while A=[0,8] and B=[7,10] give -1.
            if (minA < minB)
                return minB - maxA;
            else
                return minA - maxB;
        }        

        /// <summary>
        /// Reallocates the edge array to match the transformed vertex count on every call. It reads
        /// transformed vertices, so it must run after they are updated.
        /// </summary>
        public void BuildEdges()
        {
            Vector2 p1;
            Vector2 p2;
            int index = 0;
            mEdges = new Vector2[mTransformedVertices.Length];

            for (int i = 0; i < mTransformedVertices.Length; i++)
            {
                p1 = mTransformedVertices[i];
                // The closing edge runs from the last vertex back to vertex 0, so edge count
                // always equals vertex count.
                if (i + 1 >= mTransformedVertices.Length)
                {
                    p2 = mTransformedVertices[0];
                }
                else
                {
                    p2 = mTransformedVertices[i + 1];
                }
                mEdges[index] = p2 - p1;
                index++;
            }
        }

        /// <summary>
        /// Recomputes every derived field. The order matters: transformed vertices first, then
        /// edges and the bounding box, which both read them. If mVertices is null it does nothing
        /// and leaves the old derived data.
        /// </summary>
        public void RegenerateVertices()
        {
            if (mVertices != null)
            {
                for (int i = 0; i < mVertices.Length; i++)
                {
                    // Rotation is applied about the local origin before translation. For example,
                    // base (1,0) with rotation pi/2 and position (5,5) becomes (0,1)+(5,5) =
                    // (5,6).
                    mTransformedVertices[i] = Vector2.Transform(mVertices[i],
                                                    Matrix.CreateRotationZ(mRotation)) + mPosition;
                }

                BuildEdges();
                UpdateBoundingBox(mTransformedVertices);
            }
        }
        
        /// <summary>
        /// Pulls verticies back towards the origin by the given offset.
        /// </summary>
        public void NormalizeToOrigin(float x, float y)
        {
            // Subtracts (x, y) from every base vertex and regenerates, so a vertex at (12, 7)
            // normalized by (10, 5) becomes (2, 2).
            if (mVertices != null)
            {
                for (int i = 0; i < mVertices.Length; i++)
                {
                    mVertices[i].X -= x;
                    mVertices[i].Y -= y;
                }

                RegenerateVertices();
            }
        }

        /// <summary>
        /// Array.Clone on a Vector2 array copies the struct values, so the two shapes do not share
        /// base vertices. The transformed array is allocated fresh before regenerating. Mode is not
        /// copied.
        /// </summary>
        public void CopyFrom(Boxagon2D otherBox)
        {
            mVertices = otherBox.mVertices.Clone() as Vector2[];
            mRotation = otherBox.mRotation;
            mTransformedVertices = new Vector2[mVertices.Length];
            mPosition = otherBox.mPosition;
            RegenerateVertices();
        }

        /// <summary>
        /// InflateBoxagon moves base vertices without regenerating, so the second
        /// RegenerateVertices is what brings transformed data in line with the inflated shape.
        /// </summary>
        public void CopyFrom(Boxagon2D otherBox, int inflateFactor)
        {
            InflateBoxagon(otherBox, inflateFactor);
            RegenerateVertices();
        }

        /// <summary>
        /// Each vertex moves inflateFactor units on X and on Y, with signs taken from its direction
        /// from the base-vertex Center. A zero component counts as positive. For a square
        /// (0,0),(10,0),(10,10),(0,10) with center (5,5) and factor 2, (0,0) becomes (-2,-2) and
        /// (10,0) becomes (12,-2). It leaves transformed data stale.
        /// </summary>
        public void InflateBoxagon(Boxagon2D otherBox, int inflateFactor)
        {
            CopyFrom(otherBox);
            Vector2 center = this.Center;

            for (int i = 0; i < mVertices.Length; i++)
            {
                Vector2 vertex = mVertices[i];
                // Center is read once before the loop, so moved vertices do not shift it.
                Vector2 v = vertex - center;
                // Normalizing only keeps the direction; just the signs of the components are used
                // below.
                v.Normalize();

                Vector2 r = new Vector2();

                if (v.X < 0) { r.X = -inflateFactor; }
                else { r.X = inflateFactor; }

                if (v.Y < 0) { r.Y = -inflateFactor; }
                else { r.Y = inflateFactor; }
                
                mVertices[i] = Vector2.Add(vertex, r);
            }
        }

        /// <summary>
        /// Moves to specific XY location
        /// </summary>
        public void SetPosition(float x, float y)
        {
            // Position is added after rotation, so this places the local origin at (x, y) in world
            // space.
            mPosition.X = x;
            mPosition.Y = y;
            RegenerateVertices();
        }

        /// <summary>
        /// Move based on vector delta
        /// </summary>
        /// <param name="offset"></param>
        public void Move(Vector2 offset)
        {            
            mPosition.X += offset.X;
            mPosition.Y += offset.Y;
            RegenerateVertices();
        }

        /// <summary>
        /// Move based on XY offsets
        /// </summary>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void Move(float offsetX, float offsetY)
        {
            mPosition.X += offsetX;
            mPosition.Y += offsetY;
            RegenerateVertices();
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Tests against the axis-aligned bounding box, not the polygon outline, so points in a
        /// rotated shape's empty corners still count as contained.
        /// </summary>
        public bool Contains(Vector2 point)
        {
            // The point gets z 0 to match the box's zero z extent.
            return (mBoundBox.Contains(new Vector3(point.X, point.Y, 0)) == ContainmentType.Contains);
        }


        /// <summary>
        /// Tests the line segment against each polygon edge in turn, including the closing edge,
        /// and returns at the first crossing. The interior of the polygon is not tested on its own.
        /// </summary>
        public static bool Intersects(Boxagon2D thisBoxagon, Line otherLine)
        {
            int max = thisBoxagon.TransformedVertices.Length;
            int index, nextIndex;

            for (int i = 0; i < max; i++)
            {
                index = i;
                nextIndex = i + 1;
                if (nextIndex == max) { nextIndex = 0; }

                if (Line.AreSegmentsIntersecting(thisBoxagon.TransformedVertices[index],
                                                 thisBoxagon.TransformedVertices[nextIndex],
                                                 otherLine.StartPoint, otherLine.EndPoint))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Boolean separating-axis test over the normals of every edge of both shapes. Both shapes
        /// need built edges and transformed vertices.
        /// </summary>
        public static bool Intersects(Boxagon2D thisBoxagon, Boxagon2D otherBoxagon)
        {
            CollisionResult results = new CollisionResult();         
            results.Intersecting = true;
            results.WillCollide = true;
            results.PushApartVector = Vector2.Zero;

            // shortcut in case other box is empty
            if (otherBoxagon.BoundingBox.Max == otherBoxagon.BoundingBox.Min) { return false; }

            // EdgeCount is the transformed vertex count, so it assumes Edges was rebuilt after the
            // last vertex change.
            int edgesA = thisBoxagon.EdgeCount;
            int edgesB = otherBoxagon.EdgeCount;
            Vector2 edgeA;

            // Loop through the edges of Polygon A
            for (int edgeIndex = 0; edgeIndex < edgesA + edgesB; edgeIndex++)
            {
                // The first edgesA iterations use this shape's edges and the rest use the other
                // shape's, so every edge normal of both polygons is tried.
                if (edgeIndex < edgesA)
                {
                    edgeA = thisBoxagon.Edges[edgeIndex];
                }
                else
                {
                    edgeA = otherBoxagon.Edges[edgeIndex - edgesA];
                }

                // Find if the polygon is currently intersecting
                // the current edge normal on both shapes
                Vector2 axisProj = new Vector2(-edgeA.Y, edgeA.X);
                // The normal (-y, x) is perpendicular to the edge. It is normalized so that
                // interval distances are in world units.
                axisProj.Normalize();

                // projecting polygons
                float min0, max0, min1, max1;
                min0 = max0 = min1 = max1 = 0.0f;

                ProjectPolygon(axisProj, thisBoxagon, ref min0, ref max0);
                ProjectPolygon(axisProj, otherBoxagon, ref min1, ref max1);

                // Check if the polygon is not intersecting.
                if (IntervalDistance(min0, max0, min1, max1) > 0)
                    results.Intersecting = false;

                // A single axis with a positive gap proves the shapes are apart, so the loop stops
                // early.
                if (!results.Intersecting) { break; }
            }
            return results.Intersecting;
        }

        /// <summary>
        /// Both shapes in Box mode go to CheckCollision_Box, which also calls
        /// CheckCollision_StaticSAT, so both paths give the same result.
        /// </summary>
        public static CollisionResult CheckCollision(Boxagon2D thisBoxagon, Boxagon2D otherBoxagon,
                                                    Vector2 relativeVelocity)
        {
            if (thisBoxagon.Mode == BoxMode.Box && otherBoxagon.Mode == BoxMode.Box)
            {
                return CheckCollision_Box(thisBoxagon, otherBoxagon, relativeVelocity);                
            }
            return CheckCollision_StaticSAT(thisBoxagon, otherBoxagon, relativeVelocity);
        }

        private static CollisionResult CheckCollision_Box(Boxagon2D thisBoxagon, Boxagon2D otherBoxagon,
                                                    Vector2 relativeVelocity)
        {
            return CheckCollision_StaticSAT(thisBoxagon, otherBoxagon, relativeVelocity);
        }

        /// <summary>
        /// Uses axis-aligned bounding boxes only. When the x gap or overlap is larger than 4 units,
        /// the Y push is the y interval distance minus the Y velocity; otherwise the push stays as
        /// Reset left it. Intersecting is always reported true.
        /// </summary>
        private static CollisionResult CheckCollision_BoxCornerCase(Boxagon2D thisBoxagon, Boxagon2D otherBoxagon,
                                                    Vector2 relativeVelocity, RelativePosition relativePosition)
        {
            CollisionResult results = new CollisionResult();
            results.Reset();
            results.Intersecting = true;

            float xDist = IntervalDistance(thisBoxagon.BoundingBox.Min.X, thisBoxagon.BoundingBox.Max.X,
                                             otherBoxagon.BoundingBox.Min.X, otherBoxagon.BoundingBox.Max.X);
            
            float yDist = IntervalDistance(thisBoxagon.BoundingBox.Min.Y, thisBoxagon.BoundingBox.Max.Y,
                                             otherBoxagon.BoundingBox.Min.Y, otherBoxagon.BoundingBox.Max.Y);

            if (Math.Abs(xDist) > 4)
            {
                results.PushApartVector.Y = yDist - (relativeVelocity.Y);
            }

            return results;
        }

        /// <summary>
        /// Classifies how the moving box's bounding box meets the static one. The first two cases
        /// depend on the X velocity sign and return false with Left or Right. The four corner cases
        /// return true with Above when the moving box reaches past the static box's minimum Y, or
        /// Below when it reaches past its maximum Y. Otherwise the result is IDunno and false.
        /// </summary>
        private static bool CollidingOnCorner(Boxagon2D movingBox, Boxagon2D staticBox, Vector2 movingVelocity,
                                                out RelativePosition position)
        {
            float minX, maxX, minY, maxY;

            minX = staticBox.BoundingBox.Min.X;
            maxX = staticBox.BoundingBox.Max.X;
            minY = staticBox.BoundingBox.Min.Y;
            maxY = staticBox.BoundingBox.Max.Y;

            // going left
            // must be above, and collide on right edge
            if (movingVelocity.X > 0 &&
                BoundsContains(minX, movingBox.BoundingBox.Min.X, movingBox.BoundingBox.Max.X) &&
                BoundsContains(minY, movingBox.BoundingBox.Min.Y, movingBox.BoundingBox.Max.Y))
            {
                position = RelativePosition.Left;                
                return false;
            }

            // going right
            // must be above, and collide on left edge
            if (movingVelocity.X < 0 &&
                BoundsContains(maxX, movingBox.BoundingBox.Min.X, movingBox.BoundingBox.Max.X) &&
                BoundsContains(minY, movingBox.BoundingBox.Min.Y, movingBox.BoundingBox.Max.Y))
            {
                position = RelativePosition.Right;
                return false;
            }

            // Corner case: the moving box's max corner lies inside the static box while its min X
            // and min Y stick out past the static box's min X and min Y.
            if (BoundsContains(movingBox.BoundingBox.Max.Y, minY, maxY) &&
                BoundsContains(movingBox.BoundingBox.Max.X, minX, maxX) &&
                movingBox.BoundingBox.Min.Y < minY && movingBox.BoundingBox.Min.X < minX)
            {
                position = RelativePosition.Above;
                return true;
            }

            if (BoundsContains(movingBox.BoundingBox.Min.X, minX, maxX) &&
                BoundsContains(movingBox.BoundingBox.Max.Y, minY, maxY) &&
                movingBox.BoundingBox.Min.Y < minY && movingBox.BoundingBox.Max.X > maxX)
            {
                position = RelativePosition.Above;
                return true;
            }

            if (BoundsContains(movingBox.BoundingBox.Min.X, minX, maxX) &&
                BoundsContains(movingBox.BoundingBox.Min.Y, minY, maxY) &&
                movingBox.BoundingBox.Max.Y > maxY && movingBox.BoundingBox.Max.X > maxX)
            {
                position = RelativePosition.Below;
                return true;
            }

            if (BoundsContains(movingBox.BoundingBox.Max.X, minX, maxX) &&
                BoundsContains(movingBox.BoundingBox.Min.Y, minY, maxY) &&
                movingBox.BoundingBox.Max.Y > maxY && movingBox.BoundingBox.Min.X < minX)
            {
                position = RelativePosition.Below;
                return true;
            }

            position = RelativePosition.IDunno;
            return false;        
        }

        /// <summary>
        /// Inclusive on both ends, so a value exactly on min or max counts as inside.
        /// </summary>
        private static bool BoundsContains(float val, float min, float max)
        {
            return val >= min && val <= max;
        }

        private static RelativePosition FindBoxPosition(Boxagon2D thisBoxagon, Boxagon2D otherBoxagon)
        {
            // Negative xDist means the X intervals overlap. yDist >= 0 means the Y intervals are
            // apart or just touching. For example, this box spanning Y 0 to 10 and the other
            // spanning Y 12 to 20, with X overlapping, gives Above.
            float xDist = IntervalDistance(thisBoxagon.BoundingBox.Min.X, thisBoxagon.BoundingBox.Max.X,
                                         otherBoxagon.BoundingBox.Min.X, otherBoxagon.BoundingBox.Max.X);
            float yDist = IntervalDistance(thisBoxagon.BoundingBox.Min.Y, thisBoxagon.BoundingBox.Max.Y,
                                             otherBoxagon.BoundingBox.Min.Y, otherBoxagon.BoundingBox.Max.Y);

            // if x overlaps then thisBoxAgon and otherBoxagon are directly above/below each other            
            if (xDist < 0 && yDist >= 0 &&
                 thisBoxagon.BoundingBox.Max.Y <= otherBoxagon.BoundingBox.Min.Y)
            {
                return RelativePosition.Above;
            }
            if (xDist < 0 && yDist >= 0 &&
                 thisBoxagon.BoundingBox.Min.Y >= otherBoxagon.BoundingBox.Max.Y)
            {
                return RelativePosition.Below;
            }

            if (yDist < 0 && xDist >= 0 &&
                thisBoxagon.BoundingBox.Max.X <= otherBoxagon.BoundingBox.Min.X)
            {
                // Mirrors the Above and Below cases on the other axis: Y overlaps, X is apart, and
                // this box's max X is at or before the other's min X.
                return RelativePosition.Left;
            }
            if (yDist < 0 && xDist >= 0 &&
                thisBoxagon.BoundingBox.Min.X >= otherBoxagon.BoundingBox.Max.X)
            {
                return RelativePosition.Right;
            }

            return RelativePosition.IDunno;
        }

        // taken from
        // http://www.metanetsoftware.com/technique/tutorialA.html
        private static CollisionResult CheckCollision_StaticSAT(Boxagon2D thisBoxagon, Boxagon2D otherBoxagon,
                                                        Vector2 relativeVelocity)
        {
            // Both flags start true and are only ever cleared, so one separating axis is enough to
            // make either one false for good.
            CollisionResult results = new CollisionResult();
            results.Intersecting = true;
            results.WillCollide = true;
            results.PushApartVector = Vector2.Zero;

            // shortcut in case other box is empty
            if (otherBoxagon.BoundingBox.Max == otherBoxagon.BoundingBox.Min)
            {
                results.Intersecting = false;
                results.WillCollide = false;
                return results;
            }

            int edgesA = thisBoxagon.EdgeCount;
            int edgesB = otherBoxagon.EdgeCount;

            // Tracks the smallest absolute interval distance seen over all axes tested, and
            // projAxis holds the axis that gave it.
            float penetrationDepth = float.PositiveInfinity;
            Vector2 projAxis = new Vector2();

            Vector2 edgeA;

            // Loop through the edges of Polygon A
            for (int edgeIndex = 0; edgeIndex < edgesA + edgesB; edgeIndex++)
            {
                if (edgeIndex < edgesA)
                {
                    edgeA = thisBoxagon.Edges[edgeIndex];
                }
                else
                {
                    edgeA = otherBoxagon.Edges[edgeIndex - edgesA];
                }

                // Find if the polygon is currently intersecting
                // the current edge normal on both shapes
                Vector2 axisProj = new Vector2(-edgeA.Y, edgeA.X);
                // For this normal, this shape's interval is tested first as it is now and then
                // swept by the velocity.
                axisProj.Normalize();

                // projecting polygons
                float min0, max0, min1, max1;
                min0 = max0 = min1 = max1 = 0.0f;

                ProjectPolygon(axisProj, thisBoxagon, ref min0, ref max0);
                ProjectPolygon(axisProj, otherBoxagon, ref min1, ref max1);

                // Check if the polygon is not intersecting.
                if (IntervalDistance(min0, max0, min1, max1) > 0)
                    results.Intersecting = false;

                float projOffsetAmount;

                // The velocity's projection stretches this shape's interval on the side it moves
                // toward. For example, [0,5] with a projection of 3 becomes [0,8], and against
                // [7,10] the distance goes from 2 to -1, so a collision is predicted.
                Vector2.Dot(ref axisProj, ref relativeVelocity, out projOffsetAmount);
                if (projOffsetAmount < 0) { min0 += projOffsetAmount; }
                else { max0 += projOffsetAmount; }

                // transition into collison
                float distance = IntervalDistance(min0, max0, min1, max1);
                // A gap that remains after the sweep means this shape cannot reach the other along
                // this axis during the step.
                if (distance > 0) { results.WillCollide = false;}
                

                // The loop goes on after a current separation as long as a swept hit is still
                // possible, so later axes can still shrink penetrationDepth.
                if (!results.Intersecting && !results.WillCollide)
                {
                    break;
                }

                // fidn penetration for static collisions
                distance = Math.Abs(distance);
                // The penetration distance here is the swept interval distance, so it includes the
                // velocity along this axis.
                if (distance < penetrationDepth)
                {
                    penetrationDepth = distance;
                    projAxis = axisProj;

                    // Flips the chosen axis so it points from the other shape's centre toward this
                    // one, which makes the push move this shape away.
                    Vector2 d = thisBoxagon.TransformedCenter - otherBoxagon.TransformedCenter;
                    float amt;
                    Vector2.Dot(ref d, ref projAxis, out amt);

                    if (amt < 0)
                    {
                        projAxis = -projAxis;
                    }                    
                }
            }
                        
            if (results.WillCollide)
            {
                // Only set when a swept hit is predicted. The push is the minimum-distance axis
                // scaled by that distance, and otherwise it stays zero.
                results.PushApartVector = projAxis * penetrationDepth;
            }

            return results;
        }

        #region Data
        // The current polygon transformed vertices.
        public Vector2[] TransformedVertices
        {
            get
            {
                return mTransformedVertices;
            }
        }

        public Vector2 this[int index]
        {
            get
            {
                return mTransformedVertices[index];
            }
        }

        public int EdgeCount
        {
            // Equals the edge count because each vertex starts exactly one edge, including the
            // wrapping edge.
            get { return mTransformedVertices.Length; }
        }

        public float Angle
        {
            get
            {
                // Converts the stored radians; the setter converts back and regenerates.
                return MathHelper.ToDegrees(mRotation);
            }

            set
            {
                mRotation = MathHelper.ToRadians(value);
                RegenerateVertices();
            }
        }

        public float AngleRads
        {
            get
            {
                return mRotation;
            }

            set
            {
                mRotation = value;
                RegenerateVertices();
            }
        }

        public BoxMode Mode
        {
            get { return mMode; }
            set { mMode = value; }
        }

        /// <summary>
        /// Returns the shape's local X and Y unit axes rotated by the current angle. At rotation
        /// pi/2 these are (0,1) and (-1,0).
        /// </summary>
        public Vector2[] Orientation
        {
            get
            {
                return new Vector2[2]
                {
                Vector2.Transform(new Vector2(1,0), Matrix.CreateRotationZ(mRotation)),
                Vector2.Transform(new Vector2(0,1), Matrix.CreateRotationZ(mRotation))
                };
            }
        }

        /// <summary>
        /// Reads and writes the same field as AngleRads.
        /// </summary>
        public float AngleRadians
        {
            get
            {
                return mRotation;
            }

            set
            {
                mRotation = value;
                RegenerateVertices();
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                return mBoundBox;
            }
        }

        public Rectangle BoundingBoxAsRect
        {
            get
            {
                // Casting to int truncates toward zero. For example, Min (1.7,-2.5) and Max
                // (5.2,3) give X 1, Y -2, width 3 and height 5.
                return new Rectangle((int)mBoundBox.Min.X, (int)mBoundBox.Min.Y,
                              (int)(mBoundBox.Max.X - mBoundBox.Min.X), (int)(mBoundBox.Max.Y - mBoundBox.Min.Y));
            }
        }

        public Vector2[] Edges
        {
            get
            {
                return mEdges;
            }
        }

        /// <summary>
        /// Returns the transformed center point of the polygon (average of its vertices)
        /// </summary>
        public Vector2 TransformedCenter
        {
            get
            {
                // A plain average of the transformed vertices, not the area centroid, so uneven
                // vertex spacing shifts it.
                float xTotal = 0;
                float yTotal = 0;
                for (int i = 0; i < mTransformedVertices.Length; i++)
                {
                    xTotal += this[i].X;
                    yTotal += this[i].Y;
                }

                return new Vector2(xTotal / mTransformedVertices.Length, yTotal / mTransformedVertices.Length);
            }
        }

        /// <summary>
        /// Returns the center point of the polygon's base vertices (average of its vertices)
        /// </summary>
        public Vector2 Center
        {
            get
            {
                float xTotal = 0;
                float yTotal = 0;
                for (int i = 0; i < mVertices.Length; i++)
                {
                    xTotal += mVertices[i].X;
                    yTotal += mVertices[i].Y;
                }

                // Averages the base vertices in local space, ignoring rotation and position.
                // InflateBoxagon uses it to pick push directions.
                return new Vector2(xTotal / mVertices.Length, yTotal / mVertices.Length);                
            }
        }
        
        public Vector2[] BaseVertices
        {
            get
            {
                return mVertices;
            }

            // The array is kept by reference. The transformed array is resized to match it.
            set
            {
                mVertices = value;
                // A null value leaves the transformed array alone, and RegenerateVertices then
                // does nothing.
                if (value != null) { mTransformedVertices = new Vector2[value.Length]; }
                RegenerateVertices();
            }
        }

        public Vector2 Position
        {
            get { return mPosition; }
            set 
            { 
                // Every position change rebuilds the transformed vertices, edges and bounding box
                // at once.
                mPosition = value;
                RegenerateVertices();
            }
        }

        #endregion  
    }
}
