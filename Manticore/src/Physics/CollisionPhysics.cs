/*
 * Gives an entity its collision behaviour: a collision box, or a line with a box built from it,
 * plus attack and hit boxes. These are refreshed from the host's animation frame, rotation and
 * position at most once per engine update parity. HandleObjectCollision tests the host against
 * entities in partitions under the camera viewport, splits push-apart moves between pushable
 * bodies, and passes each side the other's CollisionResponse with flags. HandleSurfaceCollision
 * tests against surfaces, moves the host out, and records ground, ceiling and wall contact in a
 * PhysicsRecord. mLatestResult carries each test's outcome to the code that reads
 * LatestCollisionResult afterwards.
 */
using CoreData2D;
using Manticore.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace Manticore.Physics
{
    public class CollisionPhysics
    {
        #region Constants
        public const float MultisamplingVelocityThreshold = 2.0f; // Velocity threshold for multisampling collision detection.

        /// <summary>
        /// Template response with an empty entity handle and a zero attack vector, built by the
        /// static constructor. Each instance clones it, so CollisionResponse is set from
        /// construction onward.
        /// </summary>
        public static CollisionData DefaultResponse;
        #endregion

        #region Enumerations 

        public enum CollisionMode
        {
            Box, // Uses a simple AABB bounding box.
            Line, // Uses a line that travels from point A to point B
        }

        public enum DecayRate
        {
            None, // 0%
            Linear, // Linear Decay
            Half, // 1/2
            Quarter, // 1/4
            Third, // 1/3
        }
        #endregion

        #region Fields

        private CollisionData mCollisionResponse; // Aggregate Class for all of the effects that will be applied by colliding with this object

        private Boxagon2D mCollisionBox;
        private Boxagon2D mAttackBox;
        private Boxagon2D mHitBox;
        private Line mCollisionLine;

        private BaseEntity mHost; // The object who owns this physics object.

        private bool mDynamicBoundingBox; // Determines whether or not we need to update the BoundingBox based on the containing objects X,Y location

        private bool mCollisionDetectOnly; // Determines if we want this to just be a detection only (no pushing apart), used for things like damage detection and dialog triggering

        private CollisionMode mCollisionMode; // What type of collision data to use on this object for checking collision.

        /// <summary>
        /// Result of the most recent box, line or surface test. The Handle methods read it back
        /// through LatestCollisionResult, and early exits overwrite only parts of it.
        /// </summary>
        private CollisionResult mLatestResult;

        private bool mPushable; // If the object is pushable or not

        private bool mElastic; // Whether or not the push back flies back with velocity (Like a marble).
        private DecayRate mElasticDecay;

        private bool mCollidesWithObjects; // Whether or not this object is checked for collision against other objects
        private bool mCollidesWithSurfaces; // Whether or not this object will collide with surfaces


        private DecayRate mRotationalDecayMode; // Determines if the object decays on Rotation values.
        private float mRotationalDecayRate; // The rate at which decay occurs.

        /// <summary>
        /// Engine update parity at which the boxes were last refreshed. The starting value of -1
        /// forces a refresh on the first call unless the engine parity is also -1.
        /// </summary>
        private short mUpdateParity;
        #endregion

        #region Constructor
        public CollisionPhysics(BaseEntity host)
        {
            mHost = host;
            mCollisionBox = new Boxagon2D();
            mAttackBox = new Boxagon2D();
            mHitBox = new Boxagon2D();
            // By default the boxes follow the animation. The box constructors turn this off so
            // that a supplied box is not overwritten.
            mDynamicBoundingBox = true;
            mCollidesWithObjects = true; // By default we collide with other objects
            mCollidesWithSurfaces = true; // By default we collide with surfaces.

            mElastic = true; // By default elastic is true.
            mElasticDecay = DecayRate.Half; // By default the decay for the elasticity is set to 1/2
            mCollisionDetectOnly = false;
            mUpdateParity = -1;
            // The static constructor has already run by this point, so DefaultResponse exists.
            // Cloning keeps edits to one instance's response off the shared template.
            mCollisionResponse = DefaultResponse.Clone(); // This way it is always safe to get the collision response
            mPushable = true; // By default we are pushable

            // By default each object push divides rotation speed by 3. The rate of 1 only matters
            // in Linear mode.
            mRotationalDecayMode = DecayRate.Third;
            mRotationalDecayRate = 1.0f; ;
        }

        static CollisionPhysics()
        {
            DefaultResponse = new CollisionData(EntityHandle.Empty);
            DefaultResponse.AttackResponse.UpdateBasicInfo(Vector2.Zero, 0.0f);
        }

        /// <summary>
        /// Supplying a fixed box turns off animation-driven updates. The mode is set to Box, which
        /// is also the field's default as the first enum member.
        /// </summary>
        public CollisionPhysics(BaseEntity host, Boxagon2D boundingBox)
            : this(host) 
        {
            mCollisionMode = CollisionMode.Box;
            mCollisionBox = boundingBox;
            mDynamicBoundingBox = false;
        }

        public CollisionPhysics(BaseEntity host, Boxagon2D boundingBox, Boxagon2D attackBox)
            : this(host, boundingBox)
        {
            mAttackBox = attackBox;
        }

        public CollisionPhysics(BaseEntity host, Boxagon2D boundingBox, Boxagon2D attackBox, Boxagon2D hitBox)
            : this(host, boundingBox, attackBox)
        {
            mHitBox = hitBox;
        }

        public CollisionPhysics(BaseEntity host, Line line) 
            : this(host)
        {
            mCollisionLine = line;
            mCollisionMode = CollisionMode.Line;
            // mDynamicBoundingBox stays true from the chained constructor. As a result, a parity
            // refresh copies the animation's collision box over this line-derived box.
            mCollisionBox = mCollisionLine.CreateBoundingBox();
        }

        #endregion

        public void Update(GameTime gameTime)
        {
            UpdateCollisionDataWithParity();
        }

        public void UpdateCollisionDataWithParity()
        {
            // Refreshes at most once per value of GOM.UpdateParity. Update and the collision tests
            // can therefore both call this on the same object in one update without repeating
            // work, and the other object in a test is refreshed the same way before its boxes are
            // read.
            if (mUpdateParity != ManticoreEngine.GOM.UpdateParity)
            {
                if (mDynamicBoundingBox)
                {
                    // Let the animation determine the value of this object. (I.E copy the properties from the animationframe)
                    mCollisionBox.CopyFrom(mHost.Sprite.AnimationControl.CurrentCollisionBox);
                    mAttackBox.CopyFrom(mHost.Sprite.AnimationControl.CurrentAttackBox);
                    mHitBox.CopyFrom(mHost.Sprite.AnimationControl.CurrentHitBox);
                }

                if (mHost != null)
                {
                    // All three boxes receive the host's rotation first and then its position.
                    ApplyRotationToCollisionData();
                    mCollisionBox.SetPosition(mHost.Position.X, mHost.Position.Y);
                    mAttackBox.SetPosition(mHost.Position.X, mHost.Position.Y);
                    mHitBox.SetPosition(mHost.Position.X, mHost.Position.Y);

                    mCollisionBox.Mode = Boxagon2D.BoxMode.Polygon;
                }

                mUpdateParity = ManticoreEngine.GOM.UpdateParity;
            }
        }

        /// <summary>
        /// Only a nonzero rotation is written. At zero, each box keeps whatever AngleRads it
        /// already holds.
        /// </summary>
        private void ApplyRotationToCollisionData()
        {
            if (mHost.Rotation != 0.0f)
            {
                float theRads = mHost.Rotation;
                mCollisionBox.AngleRads = theRads;
                mAttackBox.AngleRads = theRads;
                mHitBox.AngleRads = theRads;
            }
        }

        /// <summary>
        /// Tests this object's boxes against another's and returns mLatestResult. Entities pass
        /// checkOtherBoxes as true, which refreshes the other object and adds the attack and hit
        /// test. Surfaces pass false, so only the collision box test runs and the surface's data is
        /// not refreshed.
        /// </summary>
        private CollisionResult CollideAgainstDataBoxes(CollisionPhysics otherObject, bool checkOtherBoxes)
        {
            if (mHost != null && otherObject.mHost != null)
            {
                // Cheap rejection on the partition bounding boxes. Only the two booleans are
                // cleared, so the flags and push vector from the previous test remain in the
                // returned result.
                if (!mHost.BoundingBoxForParition.Intersects(otherObject.mHost.BoundingBoxForParition))
                {
                    mLatestResult.Intersecting = false;
                    mLatestResult.WillCollide = false;
                    return mLatestResult;
                }
            }

            // A box with zero width or zero height skips the normal test. mLatestResult then keeps
            // its earlier contents, apart from whatever the attack test below adds.
            if (mCollisionBox != null && mCollisionBox.BoundingBoxAsRect.Width != 0 && mCollisionBox.BoundingBoxAsRect.Height != 0) // Only check collision if the boxes are initialized
            {
                    if (checkOtherBoxes)
                    {
                        otherObject.UpdateCollisionDataWithParity();
                    }

                    // Relative velocity, this host's minus the other's. For example, (3,0) against
                    // (1,0) gives (2,0).
                    Vector2 thePushVelocity = HostVelocity - otherObject.HostVelocity;

                    mLatestResult = Boxagon2D.CheckCollision(mCollisionBox, otherObject.BoundingBox, thePushVelocity);

                    // Normal is set on both sides whenever the box test ran, whether or not it
                    // found contact. Flags describes this object and Flags2 describes the other.
                    mLatestResult.Flags |= (uint)CollisionData.CollisionFlags.Normal;
                    mLatestResult.Flags2 |= (uint)CollisionData.CollisionFlags.Normal;                
            }

            if (checkOtherBoxes && mAttackBox != null && mHitBox != null)
            {
                otherObject.UpdateCollisionDataWithParity();
                // A box whose Max equals its Min counts as absent, so an empty hit box or attack
                // box never registers.
                bool validThisAttack = mHitBox.BoundingBox.Max != mHitBox.BoundingBox.Min && otherObject.AttackBox.BoundingBox.Max != otherObject.AttackBox.BoundingBox.Min;
                bool validOtherAttack = otherObject.HitBox.BoundingBox.Max != otherObject.HitBox.BoundingBox.Min && mAttackBox.BoundingBox.Max != mAttackBox.BoundingBox.Min;

                // twoWayCheck means the other's attack box reaches this hit box, which puts Attack
                // in Flags. otherTwoWayCheck is the reverse and goes into Flags2. Either one
                // forces Intersecting and WillCollide to true, even with no collision box contact.
                bool twoWayCheck = validThisAttack && mHitBox.BoundingBox.Intersects(otherObject.AttackBox.BoundingBox);
                bool otherTwoWayCheck = validOtherAttack && otherObject.HitBox.BoundingBox.Intersects(mAttackBox.BoundingBox);

                if (twoWayCheck)
                {
                    mLatestResult.Flags |= (uint)CollisionData.CollisionFlags.Attack;
                    mLatestResult.Intersecting = true;
                    mLatestResult.WillCollide = true;
                }

                if (otherTwoWayCheck)
                {
                    mLatestResult.Flags2 |= (uint)CollisionData.CollisionFlags.Attack;
                    mLatestResult.Intersecting = true;
                    mLatestResult.WillCollide = true;
                }
            }

            return mLatestResult;
        }

        /// <summary>
        /// Tests this collision box against the other object's line using the relative velocity.
        /// When there is no intersection, Flags is cleared while Flags2 is left as it was.
        /// </summary>
        private CollisionResult CollideAgainstLine(CollisionPhysics otherObject)
        {
            if (mCollisionBox != null) // Only check collision if the boxes are initialized
            {
                Vector2 thePushVelocity = HostVelocity - otherObject.HostVelocity;
                mLatestResult = Line.CheckCollision(otherObject.CollisionLine, BoundingBox, thePushVelocity);

                if (mLatestResult.Intersecting)
                {
                    mLatestResult.Flags |= (uint)CollisionData.CollisionFlags.Normal;
                }
                else
                {
                    mLatestResult.Flags = 0; // clear bits
                }              
            }

            return mLatestResult;
        }

        /// <summary>
        /// Examines each entity in the partitions under the camera viewport. Because &amp;&amp;
        /// short-circuits, entities with no collision component, the host itself, entities on the
        /// same team, and entities that don't collide with objects are skipped before any box test
        /// runs.
        /// </summary>
        public void HandleObjectCollision(MovementPhysics thisMovePhysics, PhysicsRecord physRecord, GameTime gameTime)
        {
            if (thisMovePhysics != null && mCollidesWithObjects)
            {
                List<BaseEntity> objects = ManticoreEngine.GOM.FindAllEntitiesInIntersectingPartitions(ManticoreEngine.Camera.Viewport);

                for (int i = 0; i < objects.Count; i++)
                {
                    BaseEntity inMapObject = objects[i];

                    // If the object does not have collision OR is talking about itself OR is on the same team, then we ignore the entity.
                    if (inMapObject.Collision != null && inMapObject != mHost && inMapObject.EntityTeam != mHost.EntityTeam
                        && inMapObject.Collision.CollidesWithObjects && CollideAgainstDataBoxes(inMapObject.Collision, true).WillCollide)
                    {
                        // CollideAgainstDataBoxes has just set mLatestResult, which is what
                        // LatestCollisionResult reads here.
                        if (LatestCollisionResult.Intersecting || LatestCollisionResult.WillCollide)
                        {
                            bool collideBoxCollision = (LatestCollisionResult.Flags & (uint)CollisionData.CollisionFlags.Normal) != 0;

                            // Detect-only objects skip pushing but still exchange collision
                            // responses below.
                            if (collideBoxCollision && !mCollisionDetectOnly)
                            {
                                physRecord.OffsetToMove.X = LatestCollisionResult.PushApartVector.X;
                                physRecord.OffsetToMove.Y = LatestCollisionResult.PushApartVector.Y;

                                // When both are pushable, each moves half the push-apart vector in
                                // opposite directions; otherwise the pushable side takes all of
                                // it. For example, a push of (4,-2) with both pushable gives the
                                // host (2,-1) and the other (-2,1). If only the other is pushable,
                                // it gets (-4,2).
                                float theShare = (Pushable && inMapObject.Collision.Pushable) ? 0.5f : 1.0f;

                                if (Pushable)
                                {
                                    mHost.Movement.PushAsMove(physRecord.OffsetToMove.X * theShare, physRecord.OffsetToMove.Y * theShare);
                                }

                                if (inMapObject.Collision.Pushable)
                                {
                                    inMapObject.Movement.PushAsMove(-physRecord.OffsetToMove.X * theShare, -physRecord.OffsetToMove.Y * theShare);
                                }

                                // Rotation speed decays once per object push.
                                ApplyRotationalDecay();
                            }

                            // Each side receives the other's response to it, with Flags going to
                            // the host and Flags2 to the other entity.
                            mHost.HandleCollisionWith(inMapObject.GetCollisionResponse(mHost), (CollisionData.CollisionFlags)LatestCollisionResult.Flags);
                            inMapObject.HandleCollisionWith(mHost.GetCollisionResponse(inMapObject), (CollisionData.CollisionFlags)LatestCollisionResult.Flags2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Surfaces come from partitions under Camera.PartitionViewport, not the Viewport used for
        /// entities. Afterwards, Flags reflects only mLatestResult, which is the last surface
        /// tested.
        /// </summary>
        public void HandleSurfaceCollision(MovementPhysics thisMovePhysics, PhysicsRecord physRecord, GameTime gameTime)
        {
            if (thisMovePhysics != null && mCollidesWithSurfaces)
            {
                List<Surface> surfaces = ManticoreEngine.GOM.FindAllSurfacesInIntersectingPartitions(ManticoreEngine.Camera.PartitionViewport);

                HandleSurfaceCollisionEx(thisMovePhysics, physRecord, gameTime, surfaces);

                if (mLatestResult.Intersecting)
                {
                    mLatestResult.Flags |= (uint)CollisionData.CollisionFlags.Normal;
                }
                else
                {
                    mLatestResult.Flags = 0;
                }
            }
        }



        /// <summary>
        /// Resolves surfaces in list order and moves the host after each hit. Later surfaces are
        /// therefore tested against the already corrected position and refreshed partition box.
        /// </summary>
        private void HandleSurfaceCollisionEx(MovementPhysics thisMovePhysics, PhysicsRecord physRecord, GameTime gameTime, List<Surface> surfaces)
        {
            for (int i = 0; i < surfaces.Count; i++)
            {
                Surface inMapSurface = surfaces[i];

                // If the surface doesn't collide with objects, we ignore it.
                if (inMapSurface.Collision.CollidesWithObjects)
                {              
                    CollisionResult collisionResult;

                    // Box surfaces use the box test without a refresh of the surface; every other
                    // definition uses the surface's line.
                    if (inMapSurface.Definition == Surface.SurfaceDefinition.Box)
                    {
                        collisionResult = CollideAgainstDataBoxes(inMapSurface.Collision, false);
                    }
                    else
                    {
                        collisionResult = CollideAgainstLine(inMapSurface.Collision);
                    }
           

                    // If the object is intersecting, but the pushAway Vector is 0,0 then the collision cannot be resolved, so it is skipped.
                    if (collisionResult.Intersecting && collisionResult.PushApartVector == Vector2.Zero)
                    {
                        // Skipped on purpose so the object can still collide with the surface later.
                    }
                    else
                    {
                        if (collisionResult.WillCollide || collisionResult.Intersecting)
                        {
                            
                            // The velocity is saved before it is killed below.
                            physRecord.OriginalVelocity.X = thisMovePhysics.Velocity.X;
                            physRecord.OriginalVelocity.Y = thisMovePhysics.Velocity.Y;
                            // LatestCollisionResult holds the same result that was just returned,
                            // so this is the push for this surface.
                            physRecord.OffsetToMove = LatestCollisionResult.PushApartVector;

                            // Pushes the object against the surface a tiny amount to avoid floating point collision issues.
                            float modifiedX = physRecord.OffsetToMove.X + thisMovePhysics.V_X;
                            float modifiedY = physRecord.OffsetToMove.Y + thisMovePhysics.V_Y;
                            
                            float absX = Math.Abs(modifiedX);
                            float absY = Math.Abs(modifiedY);

                            // A total with magnitude under 0.1, but not zero, gets +0.01
                            // regardless of its sign. So 0.05 becomes 0.06 and -0.05 becomes
                            // -0.04, while exactly zero is left alone.
                            if (absX < 0.1f && absX > 0.0f)
                            {
                               modifiedX += 0.01f;
                            }

                            if (absY < 0.1f && absY > 0.0f)
                            {
                               modifiedY += 0.01f;
                            }
                           
                            mHost.OffsetPosition(modifiedX, modifiedY);

                            mHost.UpdatePartitionBoundingBox(); // Since we moved the actual position, we want to keep the bounding box consistent with where we logically are

                            // Make sure that vertical velocity is removed when we hit a surface.
                            if (physRecord.OffsetToMove.Y < 0.0f)
                            {
                                thisMovePhysics.KillVerticalVelocity();
                                physRecord.CollidingWithGround = true;
                                physRecord.CollidingWithCeiling = false;
                            }
                            else if (physRecord.OffsetToMove.Y > 0.0f)
                            {
                                thisMovePhysics.KillVerticalVelocity();
                                physRecord.CollidingWithCeiling = true;
                                physRecord.CollidingWithGround = false;
                            }

                            // Any horizontal push counts as a wall. CollidingWithWall is set here
                            // and never cleared in this method.
                            if (physRecord.OffsetToMove.X != 0.0f)
                            {
                                thisMovePhysics.KillHorizontalVelocity();
                                physRecord.CollidingWithWall = true;
                            }


                            physRecord.MovementAppliedByCollision = true;
                        }

                        // HasCollidedWithGround together with an intersection also marks ground
                        // contact, even when the push was purely horizontal.
                        if (mHost.HasCollidedWithGround)
                        {
                            if (collisionResult.Intersecting)
                            {
                                physRecord.CollidingWithGround = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks RotationSpeed toward zero according to the chosen mode, and None does nothing.
        /// For example, Third from 10 gives 3.33, then 1.11, then 0.37 snaps to 0. Linear from 2.5
        /// with a rate of 1 gives 1.5, then 0.5, then clamps at 0 instead of -0.5.
        /// </summary>
        private void ApplyRotationalDecay()
        {        
            if (mHost.RotationSpeed != 0.0f)
            {
                if (mRotationalDecayMode == DecayRate.Half)
                {                    
                    mHost.RotationSpeed /= 2.0f;

                    // Speeds below 1 in magnitude are snapped to zero so that repeated division
                    // comes to an end.
                    if (Math.Abs(mHost.RotationSpeed) < 1.0f)
                    {
                        mHost.RotationSpeed = 0.0f;
                    }
                }
                else if (mRotationalDecayMode == DecayRate.Linear)
                {
                    // Linear steps toward zero from either sign and clamps rather than crossing
                    // it.
                    if (mHost.RotationSpeed > 0.0f)
                    {
                        mHost.RotationSpeed -= mRotationalDecayRate;

                        if (mHost.RotationSpeed < 0.0f)
                        {
                            mHost.RotationSpeed = 0.0f;
                        }
                    }
                    else
                    {
                        mHost.RotationSpeed += mRotationalDecayRate ;

                        if (mHost.RotationSpeed > 0.0f)
                        {
                            mHost.RotationSpeed = 0.0f;
                        }
                    }
                }
                else if (mRotationalDecayMode == DecayRate.Quarter)
                {                    
                    mHost.RotationSpeed /= 4.0f;

                    if (Math.Abs(mHost.RotationSpeed) < 1.0f)
                    {
                        mHost.RotationSpeed = 0.0f;
                    }
                }
                else if (mRotationalDecayMode == DecayRate.Third)
                {                    
                    mHost.RotationSpeed /= 3.0f;

                    if (Math.Abs(mHost.RotationSpeed) < 1.0f)
                    {
                        mHost.RotationSpeed = 0.0f;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on an elastic object and only for a flat (0) or 45-degree (±1) slope. A
        /// velocity component is reversed and decayed when the push opposed the saved original
        /// velocity. For example, with OriginalVelocity.Y of 8 and OffsetToMove.Y below zero, V_Y
        /// becomes -4 under Half.
        /// </summary>
        private void ApplyElasticity(PhysicsRecord record, MovementPhysics movePhysics, float collisionSlope)
        {
            if (mElastic)
            {
                if (collisionSlope == 0.0f || Math.Abs(collisionSlope) == 1.0f)
                {
                    if ((record.OffsetToMove.Y < 0.0f && record.OriginalVelocity.Y > 0.0f) || (record.OffsetToMove.Y > 0.0f && record.OriginalVelocity.Y < 0.0f))
                    {
                        movePhysics.V_Y = GetDecayedValue(-record.OriginalVelocity.Y);
                    }

                    if ((record.OffsetToMove.X < 0.0f && record.OriginalVelocity.X > 0.0f) || (record.OffsetToMove.X > 0.0f && record.OriginalVelocity.X < 0.0f))
                    {
                        movePhysics.V_X = GetDecayedValue(-record.OriginalVelocity.X);
                    }
                }
            }
        }

        /// <summary>
        /// None and Linear leave the value unchanged before the snap. Any result under 1 in
        /// magnitude becomes 0, so 1.5 under Half gives 0.75 and then 0.
        /// </summary>
        private float GetDecayedValue(float originalValue)
        {
            float newValue = originalValue;
            if (mElasticDecay == DecayRate.Half)
            {
                newValue /= 2.0f ;
            }
            else if (mElasticDecay == DecayRate.Quarter)
            {
                newValue /= 4.0f;
            }
            else if (mElasticDecay == DecayRate.Third)
            {
                newValue /= 3.0f;
            }

            if (Math.Abs(newValue) < 1.0f)
            {
                newValue = 0.0f;
            }

            return newValue;
        }
        #region Accessors
        public Boxagon2D BoundingBox
        {
            get { return mCollisionBox; }
            // Replacing the box doesn't change mDynamicBoundingBox, so a dynamic object's next
            // refresh copies the animation's box into the new instance.
            set 
            { 
                mCollisionBox = value;                
            }
        }

        public Boxagon2D AttackBox
        {
            get { return mAttackBox; }
            set { mAttackBox = value; }
        }

        public Boxagon2D HitBox
        {
            get { return mHitBox; }
            set { mHitBox = value; }
        }

        public Line CollisionLine
        {
            get { return mCollisionLine; }
            set { mCollisionLine = value; }
        }

        public CollisionMode Mode
        {
            get { return mCollisionMode; }
            set { mCollisionMode = value; }
        }

        public bool DynamicBoundingBox
        {
            get { return mDynamicBoundingBox; }
            set { mDynamicBoundingBox = value; }
        }

        public bool CollisionDetectOnly
        {
            get { return mCollisionDetectOnly; }
            set { mCollisionDetectOnly = value; }
        }

        public MovementPhysics HostMovementComponent
        {
            get { return mHost != null ? mHost.Movement : null; }
        }

        public Vector2 HostVelocity
        {
            // Returns zero when there is no host or no movement component. The relative velocity
            // in the tests then becomes the other side's velocity negated.
            get { return mHost != null && mHost.Movement != null ? mHost.Movement.Velocity : Vector2.Zero; }
        }

        #region Collision Data Accessors

        public CollisionResult LatestCollisionResult
        {
            get { return mLatestResult; }
        }

        // CollisionData variables
        public CollisionData CollisionResponse
        {
            get { return mCollisionResponse; }
            set { mCollisionResponse = value; }
        }

        public bool Pushable
        {
            get { return mPushable; }
            set { mPushable = value; }
        }

        public bool Elastic
        {
            get { return mElastic; }
            set { mElastic = value; }
        }

        public DecayRate ElasticDecayRate
        {
            get { return mElasticDecay; }
            set { mElasticDecay = value; }
        }

        public bool CollidesWithObjects
        {
            get { return mCollidesWithObjects; }
            set { mCollidesWithObjects = value; }
        }

        public bool CollidesWithSurfaces
        {
            get { return mCollidesWithSurfaces; }
            set { mCollidesWithSurfaces = value; }
        }

        public DecayRate RotationalDecayMode
        {
            get { return mRotationalDecayMode; }
            set { mRotationalDecayMode = value; }
        }

        public float RotationDecayRate
        {
            get { return mRotationalDecayRate; }
            set { mRotationalDecayRate = value; }
        }
        #endregion
        #endregion
    }
}
