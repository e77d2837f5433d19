/*
 * Provides the common base for game entities. Each entity gets a unique handle when built and is
 * filled from an EntityStubXML by Initialize or ConvertFromEntityStubXML. ApplyPropertySettings
 * turns its property table into fields, and UpdateProperties writes those fields back into the
 * table on each Update. Update also keeps the entity registered with the level partitions its
 * bounding box overlaps, spins it by its rotation speed and advances its sprite, while Draw
 * renders the current animation cell. An entity that holds no partition, or finds none to join,
 * queues itself for deletion through Dispose unless partition culling is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore.Objects.System;
using CoreData2D;
using Manticore.Level;
using Manticore.Physics;

namespace Manticore.Objects
{
    /// <summary>
    /// Builds on CoreObject, from which mPosition and the overridden Update, Draw and SortValue
    /// members come.
    /// </summary>
    public class BaseEntity : CoreObject
    {
        /// <summary>
        /// NoTeam is the value ApplyPropertySettings falls back to when the "Team" property is
        /// missing or fails to parse.
        /// </summary>
        public enum Team
        {
            NoTeam, A, B, C, D, E, F
        };

        /// <summary>
        /// Only Left changes rendering: Update flips the sprite and Draw applies a horizontal flip
        /// for it.
        /// </summary>
        public enum Direction
        {
            Down, Right, Left, Up, Center
        };
#region Fields
        /// <summary>
        /// Stays null until CreateSprite runs; UpdatePartitionBoundingBox skips its work while it
        /// is null, but Draw and Center expect it to be set.
        /// </summary>
        protected NPSprite mSprite;
        /// <summary>
        /// When set, Draw sizes the destination from the override width and height times the scale
        /// factor, e.g. 64x32 at scale 0.5 draws 32x16.
        /// </summary>
        protected bool mUseCustomSpriteSize;
        protected int mOverrideSpriteWidth;
        protected int mOverrideSpriteHeight;
        protected float mOverrideSpriteScaleFactor;
        protected bool mDrawEnabled;

        /// <summary>
        /// Identifies this entity to partitions, to the entity manager for deletion, and to scripts
        /// through Script_EntityID.
        /// </summary>
        protected EntityHandle mHandle;
        protected EntityStubXML.SpawnType mSpawnType;
        protected string mEntityType;
        protected string mEntityName;
        protected Manticore.Graphics.DisplayList.Layer mTargetRenderLayer;
        protected DynamicStateMachine mStateMachine;
        /// <summary>
        /// Initialize assigns the stub's table directly, whereas ConvertFromEntityStubXML takes
        /// stub.Properties.Clone().
        /// </summary>
        protected PropertyTable mProperties;

        protected Direction mFacingDirection;
        protected Team mTeam;

        /// <summary>
        /// Held in radians; mRotationSpeed is added to it once per Update.
        /// </summary>
        protected float mRotation;
        protected float mRotationSpeed;
        /// <summary>
        /// Position at the last partition refresh; it starts at (-999, -999), so an entity placed
        /// anywhere else is registered with partitions on its first Update.
        /// </summary>
        protected Vector2 mLastPosition;
        protected MovementPhysics mMovePhysics;
        protected CollisionPhysics mCollidePhysics;
        protected PhysicsRecord mPhysicsRecord;
        protected bool mHasCollidedWithGround;
        protected bool mHasCollidedWithCeiling;
        /// <summary>
        /// Counted down by one per Update until it reaches zero; set through FrameDelay.
        /// </summary>
        protected int mFrameDelayHack;

        /// <summary>
        /// Partitions this entity is registered with; AddParentPartition caps the list at
        /// Globals.EntityPartitionCapacity entries.
        /// </summary>
        protected List<Level.LevelPartition> mParentPartitions;
        /// <summary>
        /// World-space rectangle of the current animation cell, used for partition intersection
        /// tests and as the sort key through SortValue.
        /// </summary>
        protected Rectangle mBoundingBoxForPartition;
        protected short mUpdateParity;
        /// <summary>
        /// Set by Dispose; once set, Update does nothing.
        /// </summary>
        protected bool mMarkedForDeletion;
        protected bool mNoGOMUpdate;
        protected bool mIgnorePartitionCulling;
        /// <summary>
        /// When set, Update skips the partition refresh on movement, but an entity holding no
        /// partitions is still disposed unless mIgnorePartitionCulling is also set.
        /// </summary>
        protected bool mIgnorePartitionSystem;
#endregion //Fields

#region Methods
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BaseEntity(string name)
        {
            // A fresh id is taken for every entity, so two entities built with the same name still
            // get distinct handles.
            mHandle = new EntityHandle(EIDManager.Instance().GetNextId());
            mEntityName = name;
            mPosition = Vector2.Zero;
            mFacingDirection = Direction.Down;
            mTeam = Team.NoTeam;
            mSprite = null;
            mTargetRenderLayer = Manticore.Graphics.DisplayList.Layer.Main;

            mStateMachine = null;
            mUpdateParity = short.MinValue;
            mFrameDelayHack = 0;

            // Pre-sized to the same capacity that AddParentPartition caps the list at.
            mParentPartitions = new List<LevelPartition>(Globals.EntityPartitionCapacity);
            mLastPosition = new Vector2(-999f, -999f);
            mBoundingBoxForPartition = Rectangle.Empty;
            mMarkedForDeletion = false;
            mNoGOMUpdate = false;
            mIgnorePartitionCulling = false;
            mDrawEnabled = true;
            mOverrideSpriteScaleFactor = 1.0f;
            mIgnorePartitionSystem = false;
        }

        /// <summary>
        /// Performs common initialize of entities.
        /// </summary>
        /// <param name="stub">Contains all the raw data needed to construct an entity.</param>
        public virtual void Initialize(EntityStubXML stub)
        {
            mSpawnType = stub.EntitySpawnType;
            mEntityType = stub.EntityType;
            mPosition = stub.Position;
            mProperties = stub.Properties;
            // These resets run on every call, so re-initializing discards any custom sprite size
            // or partition setting made since construction.
            mUseCustomSpriteSize = false;
            mOverrideSpriteWidth = 0;
            mOverrideSpriteHeight = 0;
            mIgnorePartitionSystem = false;

            // Adding these here
            mProperties["PositionX"] = new TableData((int)mPosition.X);
            // Positions are truncated to whole pixels, e.g. 12.7 is stored as 12; the hotspots
            // stay zero until UpdateProperties fills them from the sprite.
            mProperties["PositionY"] = new TableData((int)mPosition.Y);
            mProperties["HotspotX"] = new TableData(0);
            mProperties["HotspotY"] = new TableData(0);
            mProperties["Name"] = new TableData(mEntityName, false);
            // Stored as whole degrees, truncated; ApplyPropertySettings converts "Rotation" back
            // to radians, so a value of 90 becomes a quarter turn.
            mProperties["Rotation"] = new TableData((int)RotationDegrees);
        }

        /// <summary>
        /// Cleans up any resources this particular entity has allocated.
        /// </summary>
        public virtual void Cleanup()
        {
            // Unregisters the handle from every partition before the list is emptied.
            ClearAllParentPartitions();
        }

        /// <summary>
        /// Takes the name from the stub's TypeName property and needs a TargetLayer property
        /// holding a valid layer name, because Enum.Parse throws otherwise and this method has no
        /// fallback.
        /// </summary>
        public void ConvertFromEntityStubXML(EntityStubXML stub)
        {
            mEntityName = stub.Properties[PropertyTable.PropertyName.TypeName.ToString()].Content;
            mPosition = stub.Position;
            mTargetRenderLayer = (Manticore.Graphics.DisplayList.Layer)Enum.Parse(typeof(Manticore.Graphics.DisplayList.Layer), stub.Properties[PropertyTable.PropertyName.TargetLayer.ToString()].Content, true);
            mProperties = stub.Properties.Clone();
        }

        /// <summary>
        /// Loads every sprite sheet the animation list refers to into the shared cache, then builds
        /// the sprite from the list and that cache and recomputes the partition box.
        /// </summary>
        public void CreateSprite(NPAnimationListXML animationList)
        {
            for (int i = 0; i < animationList.Animations.Count; ++i)
            {
                var reference = animationList.Animations[i];
                if (!ManticoreEngine.SpriteSheetCache.ContainsKey(reference.SpriteSheetName))
                {
                    string spriteSheetName = reference.SpriteSheetName;
                    // The cache key keeps the full name, but content is loaded without the last
                    // extension, e.g. "hero.png" loads "hero"; a name with several dots loses only
                    // its final part.
                    if (spriteSheetName.Contains("."))
                    {
                        spriteSheetName = reference.SpriteSheetName.Substring(0, reference.SpriteSheetName.LastIndexOf("."));
                    }
                    SpriteSheet newSheet = new SpriteSheet(spriteSheetName, ManticoreEngine.ContentManager);
                    ManticoreEngine.SpriteSheetCache.Add(reference.SpriteSheetName, newSheet);
                }
            }
            mSprite = new NPSprite(animationList, ManticoreEngine.SpriteSheetCache);
            // Recomputed at once so partition tests use the new sprite's cell size rather than the
            // previous box.
            UpdatePartitionBoundingBox();
        }

        /// <summary>
        /// Returns just this entity; subclasses may override it to return more.
        /// </summary>
        public virtual BaseEntity[] GetAssociatedEntities()
        {
            return new BaseEntity[] { this };
        }

        /// <summary>
        /// Ignores duplicates, and once Globals.EntityPartitionCapacity entries are held, further
        /// partitions are dropped without notice.
        /// </summary>
        public void AddParentPartition(LevelPartition partition)
        {
            if (!mParentPartitions.Contains(partition) && mParentPartitions.Count < Globals.EntityPartitionCapacity)
            {
                mParentPartitions.Add(partition);
            }
        }

        /// <summary>
        /// Only forgets the partition locally and does not call RemoveEntity on it, unlike
        /// ClearAllParentPartitions.
        /// </summary>
        public void RemoveParentPartition(LevelPartition partition)
        {
            mParentPartitions.Remove(partition);
        }

        /// <summary>
        /// Places the cell rectangle so that the animation center lands on mPosition: a 32x48 cell
        /// with center (16, 40) at position (100, 200) gives a box at (84, 160). Without a current
        /// animation it uses the default animation's first cell, and with neither it only moves the
        /// box corner to the position.
        /// </summary>
        public void UpdatePartitionBoundingBox()
        {
            if (mSprite != null)
            {
                if (mSprite.AnimationControl.CurrentAnimation != null)
                {
                    mBoundingBoxForPartition = mSprite.AnimationControl.CurrentCell;
                    mBoundingBoxForPartition.X = (int)(mPosition.X - mSprite.AnimationControl.CurrentCenter.X);
                    mBoundingBoxForPartition.Y = (int)(mPosition.Y - mSprite.AnimationControl.CurrentCenter.Y);
                }
                else if (mSprite.DefaultAnimation != null)
                {
                    mBoundingBoxForPartition = mSprite.DefaultAnimation.CellBoxes[0];
                    mBoundingBoxForPartition.X = (int)(mPosition.X - mSprite.DefaultAnimation.Centers[0].X);
                    mBoundingBoxForPartition.Y = (int)(mPosition.Y - mSprite.DefaultAnimation.Centers[0].Y);
                }
                else
                {
                    mBoundingBoxForPartition.X = (int)(mPosition.X);
                    mBoundingBoxForPartition.Y = (int)(mPosition.Y);
                }
            }
        }

        /// <summary>
        /// Tells each partition to drop this entity's handle, then empties the local list in one
        /// step.
        /// </summary>
        public void ClearAllParentPartitions()
        {
            for (int i = 0; i < mParentPartitions.Count; ++i)
            {
                mParentPartitions[i].RemoveEntity(mHandle);
            }
            mParentPartitions.Clear();
        }

        /// <summary>
        /// Drops partitions the box no longer overlaps. If any were dropped or none are held, it
        /// asks ManticoreEngine.GOM.FindIntersectingPartitions for every overlapping partition and
        /// adds the handle to those not already held. If nothing overlaps, it logs an error and the
        /// entity disposes itself.
        /// </summary>
        public void UpdateParentPartitions()
        {
            if (mIgnorePartitionCulling)
            {
                return;
            }

            bool updateParents = false;
            // Loop through our parent partitions
            for (int i = 0; i < mParentPartitions.Count; ++i)
            {
                // If we don't intersect with one, disengage
                if (!mParentPartitions[i].Intersects(mBoundingBoxForPartition))
                {
                    mParentPartitions[i].RemoveEntity(Handle);
                    // RemoveAt(i--) steps the index back so the element shifted into slot i is
                    // still tested; removing index 1 of 3 moves the old index 2 into slot 1, which
                    // the next pass checks.
                    mParentPartitions.RemoveAt(i--);
                    updateParents = true;
                }
            }
            // A count of zero also covers an entity that was never registered.
            if (updateParents || mParentPartitions.Count == 0)
            {
                var intersectingPartitions = ManticoreEngine.GOM.FindIntersectingPartitions(mBoundingBoxForPartition);
                if (intersectingPartitions.Count == 0)
                {
                    ManticoreEngine.Logger.LogError(string.Format("Unable to find an intersecting partition for {0}. Our Bounding box was at ({1}, {2})x({3}, {4}); removing from world...",
                              Name, mBoundingBoxForPartition.X, mBoundingBoxForPartition.Y, mBoundingBoxForPartition.Width, mBoundingBoxForPartition.Height));
                    Dispose();
                    return;
                }

                for (int i = 0; i < intersectingPartitions.Count; ++i)
                {
                    // Partitions kept by the first loop already hold the handle, so only newly
                    // found ones get AddEntity.
                    if (!mParentPartitions.Contains(intersectingPartitions[i]))
                    {
                        intersectingPartitions[i].AddEntity(Handle);
                    }
                }
            }
        }

        /// <summary>
        /// Does not remove the entity at once: it sets the flag that makes Update a no-op and
        /// queues the handle with the entity manager. Update can reach it twice in one frame, once
        /// through UpdateParentPartitions and once through its empty-partition check, and each call
        /// calls EnqueueForDeletion.
        /// </summary>
        public virtual void Dispose()
        {
            mMarkedForDeletion = true;
            ManticoreEngine.EntityManager.EnqueueForDeletion(Handle);
        }

        /// <summary>
        /// Only moves the position; partitions and the bounding box catch up on the next Update,
        /// which compares against mLastPosition.
        /// </summary>
        public void OffsetPosition(float x, float y)
        {
            mPosition.X += x;
            mPosition.Y += y;
        }

        public void SetPosition(float x, float y)
        {
            mPosition.X = x;
            mPosition.Y = y;
        }

        /// <summary>
        /// Requires mCollidePhysics and mMovePhysics to be set before it runs, since they are used
        /// without null checks whenever their properties exist. A missing or unparsable Direction
        /// falls back to Left and Team falls back to NoTeam.
        /// </summary>
        public virtual void ApplyPropertySettings()
        {
            // First off.
            if (!mProperties.ContainsProperty("Name"))
            {
                mProperties["Name"] = new TableData(mEntityName, false);
            }
            if (mProperties.ContainsProperty("Direction"))
            {
                try
                {
                    // Parsing ignores case and also accepts numbers, so "1" gives Right, and an
                    // out-of-range number such as "9" passes without an exception.
                    Direction dir = (Direction)Enum.Parse(typeof(Direction), mProperties["Direction"].Content, true);
                    mFacingDirection = dir;
                }
                catch
                {
                    mFacingDirection = Direction.Left;
                }
            }
            else
            {
                mFacingDirection = Direction.Left;
            }

            // Unlike Direction and Team, a missing TargetLayer leaves the current layer untouched;
            // only an unparsable one resets it to Main.
            if (mProperties.ContainsProperty("TargetLayer"))
            {
                try
                {
                    Manticore.Graphics.DisplayList.Layer lay = (Manticore.Graphics.DisplayList.Layer)Enum.Parse(typeof(Manticore.Graphics.DisplayList.Layer), mProperties["TargetLayer"].Content, true);
                    mTargetRenderLayer = lay;
                }
                catch
                {
                    mTargetRenderLayer = Manticore.Graphics.DisplayList.Layer.Main;
                }
            }

            if (mProperties.ContainsProperty("Team"))
            {
                try
                {
                    Team team = (Team)Enum.Parse(typeof(Team), mProperties["Team"].Content, true);
                    mTeam = team;
                }
                catch
                {
                    mTeam = Team.NoTeam;
                }
            }
            else
            {
                mTeam = Team.NoTeam;
            }

            // Only a Vector-typed AttackForce is used, and a new ResponseInfo replaces any earlier
            // attack response.
            if (mProperties.ContainsProperty("AttackForce") && mProperties["AttackForce"].Type == PropertyTable.PropertyType.Vector)
            {
                mCollidePhysics.CollisionResponse.AttackResponse = new ResponseInfo();
                mCollidePhysics.CollisionResponse.AttackResponse.Force = mProperties["AttackForce"].GetVector();
            }

            if (mProperties.ContainsProperty("Rotation"))
            {
                // Converted to radians from the degrees that UpdateProperties stores.
                mRotation = MathHelper.ToRadians(mProperties["Rotation"].Number);
            }

            if (mProperties.ContainsProperty("Movable"))
            {
                // This flag and the two below count as true only for the number 1, so 2 or -1 give
                // false.
                mCollidePhysics.Pushable = mProperties["Movable"].Number == 1;
            }

            if (mProperties.ContainsProperty("CollideObjects"))
            {
                mCollidePhysics.CollidesWithObjects = mProperties["CollideObjects"].Number == 1;
            }

            if (mProperties.ContainsProperty("CollideSurfaces"))
            {
                mCollidePhysics.CollidesWithSurfaces = mProperties["CollideSurfaces"].Number == 1;
            }

            if (mProperties.ContainsProperty("MoveSpeedX"))
            {
                mMovePhysics.MaxMoveVelocityX = mProperties["MoveSpeedX"].Number;
            }
            if (mProperties.ContainsProperty("MoveSpeedY"))
            {
                mMovePhysics.MaxMoveVelocityY = mProperties["MoveSpeedY"].Number;
            }
        }

        /// <summary>
        /// The reverse of ApplyPropertySettings, run on every Update. It indexes Name, PositionX,
        /// PositionY, Team and Rotation directly, so those entries must exist in the table.
        /// </summary>
        public virtual void UpdateProperties()
        {
            if (mProperties != null)
            {
                mProperties["Name"].Content = mEntityName;
                mProperties["PositionX"].Number = (int) mPosition.X;
                mProperties["PositionY"].Number = (int) mPosition.Y;
                mProperties["Team"].Content = mTeam.ToString();
                if (mSprite != null && mSprite.CurrentAnimation != null)
                {
                    // Hotspots are stored in world coordinates: position (100, 200) with a hotspot
                    // offset of (5, -10) stores (105, 190).
                    mProperties["HotspotX"].Number = (int)(mPosition.X + mSprite.AnimationControl.CurrentHotSpot.X);
                    mProperties["HotspotY"].Number = (int)(mPosition.Y + mSprite.AnimationControl.CurrentHotSpot.Y);
                }
                // Truncation drops the fraction, e.g. 1.5 radians is 85.94 degrees and is stored
                // as 85.
                mProperties["Rotation"].Number = (int)RotationDegrees;
            }
        }

        /// <summary>
        /// Runs in this order each frame: refresh partitions if the entity moved, dispose if it
        /// holds no partitions, spin, write properties back, set the sprite flip from facing and
        /// advance the sprite, then count down FrameDelay.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!mMarkedForDeletion)
            {
                if (!mIgnorePartitionSystem)
                {
                    if (mLastPosition.X != mPosition.X || mLastPosition.Y != mPosition.Y)
                    {
                        // Partitions are tested against the box from the previous refresh, and the
                        // box is moved to the current position only afterwards.
                        UpdateParentPartitions();
                        UpdatePartitionBoundingBox();
                        mLastPosition = mPosition;
                    }
                }

                // Runs even when the partition system is ignored, so such an entity survives only
                // while it still holds partitions or has IgnorePartitionCulling set.
                if (mParentPartitions.Count == 0 && !mIgnorePartitionCulling)
                {
                    Dispose();
                }

                if (mRotationSpeed != 0.0f)
                {
                    mRotation += mRotationSpeed;
                    // Wraps by jumping rather than by subtracting a full turn: past 359 degrees
                    // (about 6.266 radians) it resets to 0, and below 0 it jumps to 359 degrees.
                    // For example, 6.26 plus a speed of 0.1 gives 6.36, which becomes 0.
                    if (mRotation > MathHelper.ToRadians(359.0f))
                    {
                        mRotation = 0.0f;
                    }
                    else if (mRotation < 0.0f)
                    {
                        mRotation = MathHelper.ToRadians(359.0f);
                    }
                }
                UpdateProperties();

                if (mSprite != null)
                {
                    // Set the flipping on the sprite...
                    if (mFacingDirection == Direction.Left)
                    {
                        mSprite.Flipped = true;
                    }
                    else
                    {
                        mSprite.Flipped = false;
                    }

                    mSprite.Update(gameTime);
                }

                if (mFrameDelayHack > 0)
                {
                    mFrameDelayHack--;
                }
            }
        }

        /// <summary>
        /// Draws at the given position rather than at mPosition, rotating about the current
        /// animation center. The size comes from the current cell unless custom size is on, and the
        /// sprite's AlphaState is passed as the tint.
        /// </summary>
        public override void Draw(Vector2 position)
        {
            if (mSprite.AnimationControl.HasAnAnimation && mDrawEnabled)
            {
                Rectangle rect = new Rectangle();
                SpriteEffects effects = SpriteEffects.None;
                rect.X = (int)position.X;
                rect.Y = (int)position.Y;

                if (!mUseCustomSpriteSize)
                {
                    rect.Width = mSprite.AnimationControl.CurrentCell.Width;
                    rect.Height = mSprite.AnimationControl.CurrentCell.Height;
                }
                else
                {
                    rect.Width = (int)(mOverrideSpriteWidth * mOverrideSpriteScaleFactor);
                    rect.Height = (int)(mOverrideSpriteHeight * mOverrideSpriteScaleFactor);
                }

                if (mFacingDirection == Direction.Left)
                {
                    effects = SpriteEffects.FlipHorizontally;
                }

                ManticoreEngine.Renderer.Sprite.Draw(mSprite.AnimationControl.CurrentAnimation.SpriteTexture,
                                              rect,
                                              mSprite.AnimationControl.CurrentCell,
                                              mSprite.AlphaState, mRotation,
                                              mSprite.AnimationControl.CurrentCenter,
                                              effects, 1.0f);
            }
        }

        /// <summary>
        /// ChangeStateOnAnyTouch takes priority, so ChangeStateOnPlayerTouch is never checked while
        /// it exists. The player case needs a source entity with the Player spawn type, and since
        /// Script_ChangeState is empty here, nothing changes unless a subclass overrides it.
        /// </summary>
        public virtual void HandleCollisionWith(CollisionData collisionData, CollisionData.CollisionFlags collisionTypeFlags)
        {
            if (mProperties.ContainsProperty("ChangeStateOnAnyTouch"))
            {
                string state = mProperties["ChangeStateOnAnyTouch"].Content;
                Script_ChangeState(state);
            }
            else if (mProperties.ContainsProperty("ChangeStateOnPlayerTouch"))
            {
                if (collisionData.SourceEntity != null && collisionData.SourceEntity.SpawnType == EntityStubXML.SpawnType.Player)
                {
                    string state = mProperties["ChangeStateOnPlayerTouch"].Content;
                    Script_ChangeState(state);
                }
            }
        }

        /// <summary>
        /// Stamps this entity as the source of the stored collision response and returns it;
        /// collisionWith is not used.
        /// </summary>
        public virtual CollisionData GetCollisionResponse(BaseEntity collisionWith)
        {
            mCollidePhysics.CollisionResponse.SourceEntity = this;
            return mCollidePhysics.CollisionResponse;
        }

        public virtual void ResetFallThrough()
        {
        }
#endregion //Methods

#region ScriptingCallbacks
        // You typically don't need to override these at all. The parent methods of BaseEntity handle these scripting
        // interface calls appropriately. 
        public virtual void Script_OnActivate()
        {

        }

        public virtual void Script_ChangeState(string state)
        {
        }

        /// <summary>
        /// Prefers a DYING state, then DEAD, and disposes only when there is no state machine or it
        /// has neither state.
        /// </summary>
        public virtual void Script_Kill()
        {
            if (mStateMachine != null)
            {
                if (mStateMachine.HasState("DYING"))
                {
                    mStateMachine.ChangeState("DYING");
                }
                else if (mStateMachine.HasState("DEAD"))
                {
                    mStateMachine.ChangeState("DEAD");
                }
                else
                {
                    // If we have no dead states, simply remove this entity from
                    // the system.
                    Dispose();
                }
            }
            else
            {
                Dispose();
            }
        }

        public virtual void Script_ExecuteTask(string taskName, object[] args) { }
        public virtual void Script_PauseTask() { }
        public virtual void Script_ResumeTask() { }
        public virtual void Script_StopTask() { }

        /// <summary>
        /// Has no effect when mMovePhysics is null; the same holds for Script_Push.
        /// </summary>
        public virtual void Script_Move(Vector2 velocity)
        {
            if (mMovePhysics != null)
            {
                mMovePhysics.Move(velocity.X, velocity.Y);
            }
        }

        public virtual void Script_Push(Vector2 velocity)
        {
            if (mMovePhysics != null)
            {
                mMovePhysics.Push(velocity.X, velocity.Y);
            }
        }

        /// <summary>
        /// Only existing keys are changed; unknown names are ignored rather than added.
        /// </summary>
        public virtual void Script_ChangeProperty(string propertyName, string value)
        {
            if (mProperties.ContainsProperty(propertyName))
            {
                mProperties[propertyName].Content = value;
            }
        }

        public virtual void Script_ChangeProperty(string propertyName, int value)
        {
            if (mProperties.ContainsProperty(propertyName))
            {
                mProperties[propertyName].Number = value;
            }
        }

        /// <summary>
        /// A missing key gives an empty string, just as Script_GetPropertyInt gives 0, which cannot
        /// be told apart from a stored 0.
        /// </summary>
        public virtual string Script_GetPropertyStr(string propertyName)
        {
            if (mProperties.ContainsProperty(propertyName))
            {
                return mProperties[propertyName].Content;
            }
            return string.Empty;
        }

        public virtual int Script_GetPropertyInt(string propertyName)
        {
            if (mProperties.ContainsProperty(propertyName))
            {
                return mProperties[propertyName].Number;
            }
            return 0;
        }

        public virtual EntityHandle Script_EntityID
        {
            get { return mHandle; }
        }

        public virtual bool Script_IsExecutingTask
        {
            get { return false; }
        }

        public virtual string Script_CurrentState
        {
            get { return string.Empty; }
        }
#endregion //ScriptingCallbacks

#region Properties

        // Exposed so the PartitionSystem doesn't have to do all that nasty intersection math
        // when trying to remove an entity.
        public List<LevelPartition> ParentPartitions
        {
            get
            {
                return mParentPartitions;
            }
        }

        /// <summary>
        /// Returns a copy of the rectangle, so changing the result does not move the stored box.
        /// </summary>
        public virtual Rectangle BoundingBoxForParition
        {
            get { return mBoundingBoxForPartition; }
        }

        public Manticore.Graphics.DisplayList.Layer RenderLayer
        {
            get { return mTargetRenderLayer; }
            set { mTargetRenderLayer = value; }
        }

        // Used to uniquely compare active entities within the game. 
        public short UpdateParity
        {
            get { return mUpdateParity; }
            set { mUpdateParity = value; }
        }

        public virtual bool AllowFallThrough
        {
            get { return false; }
        }

        public EntityHandle Handle
        {
            get { return mHandle; }
        }

        public uint EntityId
        {
            get { return mHandle.EntityId; }
        }

        public string Name
        {
            get { return mEntityName; }
        }

        public NPSprite Sprite
        {
            get { return mSprite; }
        }

        public float Rotation
        {
            get { return mRotation; }
            set { mRotation = value; }
        }

        /// <summary>
        /// Converts to and from the radians kept in mRotation; setting 90 stores about 1.5708.
        /// </summary>
        public float RotationDegrees
        {
            get { return MathHelper.ToDegrees(mRotation); }
            set { mRotation = MathHelper.ToRadians(value); }
        }

        public bool NoGOMUpdate
        {
            get { return mNoGOMUpdate; }
            set { mNoGOMUpdate = value; }
        }

        public DynamicStateMachine DSM
        {
            get { return mStateMachine; }
        }

        public bool EnableDrawing
        {
            get { return mDrawEnabled; }
            set { mDrawEnabled = value;
            }
        }

        public bool UseCustomSpriteSize
        {
            get { return mUseCustomSpriteSize; }
            set { mUseCustomSpriteSize = value; }
        }

        public int OverrideSpriteHeight
        {
            get { return mOverrideSpriteHeight; }
            set { mOverrideSpriteHeight = value; }
        }

        public int OverrideSpriteWidth
        {
            get { return mOverrideSpriteWidth; }
            set { mOverrideSpriteWidth = value; }
        }

        public float OverrideSpriteScale
        {
            get { return mOverrideSpriteScaleFactor; }
            set { mOverrideSpriteScaleFactor = value; }
        }

        /// <summary>
        /// The setter divides by 32, so reading it back does not return the value set: setting 3.2
        /// stores 0.1 radians per Update.
        /// </summary>
        public float RotationSpeed
        {
            get { return mRotationSpeed; }
            set { mRotationSpeed = value / 32f; }
        }

    #region HelpProperties
        protected DynamicStateMachine StateMachine
        {
            get { return mStateMachine; }
            set { mStateMachine = value; }
        }

        /// <summary>
        /// Reads the sprite directly, so CreateSprite must have run first.
        /// </summary>
        public Vector2 Center
        {
            get { return mSprite.AnimationControl.CurrentCenter; }
        }

        public MovementPhysics Movement
        {
            get { return mMovePhysics; }
        }

        public CollisionPhysics Collision
        {
            get { return mCollidePhysics; }
        }

        public bool HasCollidedWithGround
        {
            get { return mHasCollidedWithGround; }
        }

        public int FrameDelay
        {
            get { return mFrameDelayHack; }
            set { mFrameDelayHack = value; }
        }

        public bool IgnorePartitionCulling
        {
            get { return mIgnorePartitionCulling; }
            set
            {
                mIgnorePartitionCulling = value;
            }
        }

        public virtual PropertyTable Properties
        {
            get { return mProperties; }
        }

        public EntityStubXML.SpawnType SpawnType
        {
            get { return mSpawnType; }
            set { mSpawnType = value; }
        }

        public string EntityType
        {
            get { return mEntityType; }
            set { mEntityType = value; }
        }

        public bool MarkedForDeletion
        {
            get { return mMarkedForDeletion; }
            set { mMarkedForDeletion = value; }
        }

        public bool Active
        {
            get { return !mMarkedForDeletion; }
        }

        public XmlVector2 XML_Position
        {
            get { return new XmlVector2(mPosition); }
            set { mPosition = value.ConvertToVector2(); }
        }

        public PhysicsRecord PhysicsHistory
        {
            get { return mPhysicsRecord; }
            set { mPhysicsRecord = value; }
        }

        public Direction Facing
        {
            get { return mFacingDirection; }
            set { mFacingDirection = value; }
        }

        public Team EntityTeam
        {
            get { return mTeam; }
            set { mTeam = value; }
        }

        /// <summary>
        /// Tests only the truncated position point against the camera's PartitionViewport, so an
        /// entity whose position lies just outside reports false even if its sprite overlaps the
        /// view.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                var screenPos = new Point((int)mPosition.X, (int)mPosition.Y);
                return ManticoreEngine.Camera.PartitionViewport.Contains(screenPos);
            }
        }

        public bool IgnorePartitionSystem
        {
            get { return mIgnorePartitionSystem; }
            set { mIgnorePartitionSystem = value; }
        }

        /// <summary>
        /// Uses the bottom edge of the partition box, so boxes reaching further down give larger
        /// values.
        /// </summary>
        public override int SortValue
        {
            get { return BoundingBoxForParition.Bottom; }
        }

    #endregion

#endregion //Properties
    }
}
