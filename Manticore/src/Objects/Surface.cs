using System;
using Manticore.Physics;
using CoreData2D;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Manticore.Objects
{
    /// <summary>
    /// Surfaces are either a box or a line; most queries branch on mSurfaceDef, so it must match
    /// the collision data supplied.
    /// </summary>
    [Serializable]
    public class Surface
    {
        /// <summary>
        /// Types of collision bodies that a surface can have
        /// </summary>
        public enum SurfaceDefinition
        {
            Box,
            Line,
        }

        #region Surface Types
        /// <summary>
        /// Defines how entities will behave on this surface.  For example, 
        /// Normal - friction is not affected
        /// Friction - friction is harder, forces slow-down
        /// Liquid - Buoancy, effects based on velocity
        /// </summary>
        public enum SurfaceType
        {
            Normal,
            Friction,
            Liquid,
        }


        /// <summary>
        /// Defines the composition of the surface, for example,
        /// non-liquid and standard are both normal surface types, but obviously
        /// a lake is much different than a tile floor.
        /// Standard - general composition
        /// None - no composition attached
        /// Rock - ""
        /// Grass - ""
        /// Dirt - ""
        /// Snow - ""
        /// Mud - ""
        /// Water - ""
        /// Lava - ""
        /// Slime - ""
        /// </summary>
        public enum SurfaceComposition
        {
            Standard,
            None,
            Rock,
            Grass,
            Dirt,
            Snow,
            Mud,
            Water,
            Lava,
            Slime,
        }

        /// <summary>
        /// Indicates how the surface is meant to behave within the body of the physical
        /// world--whether it can be passed through in some way.
        /// Normal - everything collides with it
        /// </summary>
        public enum CollisionType
        {
            Normal,
        }

        #endregion

        /// <summary>
        /// Defines the behavior of a surface.  Behaviors are defined as bits so
        /// they can be ORed together.
        /// </summary>
        [Flags]
        public enum SurfaceOptions
        {
            /// <summary>
            /// No special options for this surface
            /// </summary>
            None = 0,

            /// <summary>
            /// Keep this for legacy support
            /// </summary>
            CanJumpDown = 1,

            /// <summary>
            /// This surface defines a platform that allows entities to remain on top of a soace,
            /// making the collision body half the visible height.
            /// </summary>
            HalfHeight = 2,
            /// <summary>
            /// Bit values must stay powers of two so options can be combined and tested with a
            /// bitwise AND.
            /// </summary>
            SeeThrough = 4,
        }

        /// <summary>
        /// A representative of the actual physical world collision surface,
        /// with additional information related to how the surface is constructed.
        /// It is basically a data wrapper
        /// </summary>
        private CollisionPhysics mCollisionWrapper;

        /// <summary>
        /// Defines how this surface interacts with other surfaces in the environment
        /// scripted surface.
        /// </summary>
        private SurfaceType mSurfaceType;

        /// <summary>
        /// Information about how this surface acts when other entities 
        /// interact with it
        /// </summary>
        private CollisionType mCollisionType;

        /// <summary>
        /// The surface composition defines details about how items behave when
        /// interacting with this surface.
        /// </summary>
        private SurfaceComposition mComposition;

        /// <summary>
        /// Options controlling the behavior of the surface
        /// </summary>
        private SurfaceOptions mSurfaceOptions;

        /// <summary>
        /// The Surface Defintion.
        /// </summary>
        private SurfaceDefinition mSurfaceDef;

       

        /// <summary>
        /// Hotfix around just using the bounding box to the final point
        /// </summary>
        private Boxagon2D mInflatedBoundingBox;

        public Boxagon2D InflatedBoundingBox
        {
            get { return mInflatedBoundingBox; }
        }

        /// <summary>
        /// The legacy default-ctor for surface.  It's dumb and will break something,
        /// maybe--don't use it.
        /// </summary>
        public Surface()
        {

        }

        /// <summary>
        /// The proper CTOR for this type of surface.  This is how we define
        /// solid physical walls
        /// </summary>
        /// <param name="collisionBox"></param>
        public Surface(Boxagon2D collisionBox) :
            this()
        {
            mCollisionWrapper = new CollisionPhysics(null, collisionBox);
            this.mSurfaceDef = SurfaceDefinition.Box;
            // A 64-unit inflated copy is built for box surfaces only; line surfaces leave
            // InflatedBoundingBox null.
            mInflatedBoundingBox = new Boxagon2D(collisionBox, Globals.BoxagonInflation);
        }

        /// <summary>
        /// Creates surfaces and attaches them to static environment
        /// elements that have not entities bound to them
        /// </summary>
        /// <param name="line"></param>
        public Surface(Line line) :
            this()
        {
            // Refreshes the line's cached data before the collision wrapper takes it.
            line.Refresh();
            mCollisionWrapper = new CollisionPhysics(null, line);
            mSurfaceDef = SurfaceDefinition.Line;
        }
        #region Properties
        /// <summary>
        /// Helper function to determine whether the passed in line intersects this surface.  Either way, they cross.
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public bool Intersects(Line line)
        {

            if (mSurfaceDef == SurfaceDefinition.Line)
            {
                // Line surfaces use exact segment-against-segment testing.
                return Line.AreSegmentsIntersecting(line.StartPoint, line.EndPoint, mCollisionWrapper.CollisionLine.StartPoint, mCollisionWrapper.CollisionLine.EndPoint);
            }
            else
            {
                // The cheap rectangle overlap runs first so the exact box-line test runs only when
                // the rectangles already touch.
                return mCollisionWrapper.BoundingBox.BoundingBoxAsRect.Intersects(line.BoundingBox.BoundingBoxAsRect)
                               && Boxagon2D.Intersects(this.mCollisionWrapper.BoundingBox, line);
            }
        }


        /// <summary>
        /// Helper function to determine whether the passed point is 
        /// contained within the bounding box.
        /// </summary>
        /// <param name="vector2"></param>
        /// <returns></returns>
        public bool Contains(Vector2 vector2)
        {
            if (mSurfaceDef == SurfaceDefinition.Line)
            {
                // A line has no area, so a line surface never contains a point.
                return false;
            }
            else
            {
                return mCollisionWrapper.BoundingBox.Contains(vector2);
            }
        }

        /// <summary>
        /// The definition of this line--line or box.
        /// </summary>
        public SurfaceDefinition Definition
        {
            get { return mSurfaceDef; }
            set { mSurfaceDef = value; }
        }
        /// <summary>
        /// The surface's main type, in terms of how it behaves 
        /// to the entities when collision occurs.
        /// </summary>
        public SurfaceType TypeOfSurface
        {
            get { return mSurfaceType; }
            set { mSurfaceType = value; }
        }


        /// <summary>
        /// Defines how entities will physically react when walking into a 
        /// surface.
        /// </summary>
        public CollisionType TypeOfCollision
        {
            get { return mCollisionType; }
            set { mCollisionType = value; }
        }


        /// <summary>
        /// Something that simply describes the item, not how it behaves
        /// but what it appears to be
        /// </summary>
        public SurfaceComposition Composition
        {
            get { return mComposition; }
            set { mComposition = value; }
        }


        /// <summary>
        /// Indicates special behaviors for this surface.
        /// </summary>
        public SurfaceOptions Options
        {
            get { return mSurfaceOptions; }
            set { mSurfaceOptions = value; }
        }

        /// <summary>
        /// Indicates whether or not an entity can jump down through this surface.  This allows surfaces
        /// to act kind of like "decks" or "platforms"
        /// </summary>
        public bool CanJumpDown
        {
            // Read-only; change it by setting Options.
            get { return (mSurfaceOptions & SurfaceOptions.CanJumpDown) != 0; }            
        }

        /// <summary>
        /// Indicates whether the surface simply defines a platform and not a "solid surface"
        /// </summary>
        public bool IsHalfHeight
        {
            get { return (mSurfaceOptions & SurfaceOptions.HalfHeight) != 0; }
        }


        /// <summary>
        /// Gets state that defines whether or not objects fall through this block such
        /// as an invisible wall
        /// </summary>
        public bool IsSeeThrough
        {
            get { return (mSurfaceOptions & SurfaceOptions.SeeThrough) != 0; }
        }

        /// <summary>
        /// The collision data in space.
        /// </summary>
        public Manticore.Physics.CollisionPhysics Collision
        {
            get { return mCollisionWrapper; }
            set { mCollisionWrapper = value; }
        }

        /// <summary>
        /// The bounding box of the surface
        /// </summary>
        public Rectangle BoundingBoxForParition
        {
            get { return mCollisionWrapper.BoundingBox.BoundingBoxAsRect; }
        }
        #endregion
        
    }
}
