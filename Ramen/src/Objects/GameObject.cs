/*
 * Extends the engine's base entity with gameplay behaviour: a hit cooldown, stats, extended
 * collision data, attached entities and emotion icons. Each Update, while the entity is not marked
 * for deletion, it counts the cooldown down, runs the base update and sub-components, then, unless
 * a subclass handles physics, runs movement physics, resolves object and surface collisions,
 * applies movement and clears the per-frame physics record. It then checks metadata regions for
 * intersections. Incoming collisions are ignored entirely while the cooldown runs; attacks from
 * another team, or from a source with no team, push the entity and restart the cooldown.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Manticore;
using Manticore.Level;
using Manticore.Objects;
using Manticore.Physics;

using Ramen.Objects.System;

namespace Ramen.Objects
{
    public class GameObject : BaseEntity
    {
        #region Constants

        /// <summary>
        /// Measured in milliseconds, since Update subtracts elapsed milliseconds from the timer.
        /// </summary>
        public const int DefaultHitCooldown = 300;

        #endregion

        protected Direction                 mIntendedDirection;

        protected Stats                     mStats;
        protected CollisionDataEx           mCollisionDataEx;

        /// <summary>
        /// Value the timer is reset to after each attack hit; the timer at zero means the entity
        /// can be hit.
        /// </summary>
        protected int                       mHitCooldownSetting;
        protected int                       mHitCooldownTimer;

        protected bool                      mShowDamageText;
        protected AttachedEntityAdapter     mAttachmentAdapter;        

        protected Emotion                   mEmoticon;

        #region Updating Options

        /// <summary>
        /// When true, Update skips the whole move, collide and apply physics block, leaving it to
        /// the derived class.
        /// </summary>
        protected bool mUpdateOption_PhysicsHandledByChild;
        protected bool mUpdateOption_ManualDirectionControl;
       
        #endregion

        protected global::System.TimeSpan   mElapsedEmoteTime = global::System.TimeSpan.Zero;

        #region Initialization

        /// <summary>
        /// The cooldown timer starts at zero, so a new entity can be hit immediately.
        /// </summary>
        public GameObject(string objectName)
            : base(objectName)
        {
            mIntendedDirection = mFacingDirection;

            mUpdateOption_PhysicsHandledByChild = false;

            mPhysicsRecord = new PhysicsRecord();

            // Prevent being hit over and over again
            mHitCooldownTimer = 0;
            mHitCooldownSetting = DefaultHitCooldown;
        }

        /// <summary>
        /// Position and sprite are set before the base initialization runs; the emoticon is created
        /// after it, using this entity's Handle. The extended collision data starts from the
        /// collision physics' response when collision physics exists, otherwise from defaults.
        /// </summary>
        public override void Initialize(EntityStubXML xmlData)
        {
            mPosition = xmlData.Position;

            CreateSprite(xmlData.AnimationList);                        
            
            base.Initialize(xmlData);

            // Create subcomponents.
            mEmoticon = new Emotion(Handle);

            if (mCollidePhysics != null)
            {
                mCollisionDataEx = new CollisionDataEx(mCollidePhysics.CollisionResponse);
            }
            else
            {
                mCollisionDataEx = new CollisionDataEx();
            }
        }
        #endregion

        public const string PN_ShowDamage = "ShowDamage";

        /// <summary>
        /// Resets the intended direction to the facing direction after base settings apply. ATK can
        /// only be applied once Initialize has created the collision data. ShowDamage is true only
        /// when its number is exactly 1.
        /// </summary>
        public override void ApplyPropertySettings()
        {
 	         base.ApplyPropertySettings();

             mIntendedDirection  = mFacingDirection;

             if (mCollisionDataEx != null && mProperties.ContainsProperty("ATK"))
             {
                 mCollisionDataEx.AttackDmgInfo.PhysicalDmg = mProperties["ATK"].Number;
             }

             if (mProperties.ContainsProperty(PN_ShowDamage) == true)
             {
                 mShowDamageText = (mProperties[PN_ShowDamage].Number == 1);
             }
        }

        
        /// <summary>
        /// Creates the adapter on first use, so entities without attachments never allocate one.
        /// </summary>
        public void AttachEntity(GameObject entity, bool useRotation)
        {
            if (mAttachmentAdapter == null) { mAttachmentAdapter = new AttachedEntityAdapter(this); }
            mAttachmentAdapter.AttachObject(entity, useRotation);
        }

        #region Updating

        /// <summary>
        /// Executes posting movement events/actions for movement.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (MarkedForDeletion == false)
            {
                // Decrement hit timer.
                if (mHitCooldownTimer > 0)
                {
                    // With the default 300 ms cooldown and frames of about 16 ms, the entity is
                    // unhittable for roughly 19 frames.
                    mHitCooldownTimer -= gameTime.ElapsedGameTime.Milliseconds;
                    // Clamped to exactly zero because the collision code tests the timer with
                    // equality to zero.
                    if (mHitCooldownTimer < 0) { mHitCooldownTimer = 0; }
                }
                
                base.Update(gameTime);

                #region Update sub-components.
                if (mAttachmentAdapter != null)
                {
                    mAttachmentAdapter.Update(gameTime);
                }

                if (mEmoticon != null)
                {
                    mEmoticon.Update(gameTime);
                }
                #endregion


                if (mUpdateOption_PhysicsHandledByChild == false)
                {

                    // Exervise physics movement.
                    UpdateMovePhysics(gameTime);

                    // Adjust post physics movement stuff if penetrating walls.
                    UpdateCollisionPhysics(gameTime);

                    // Apply physics response.
                    if (mMovePhysics != null && mPhysicsRecord.MovementAppliedByCollision == false)
                    {
                        mMovePhysics.ApplyMovementToHost();
                    }

                    // Cleared every frame so collision flags and the applied-movement flag do not
                    // carry into the next frame.
                    mPhysicsRecord.Reset();
                }

                DetectMetadataCollisions();
            }
        }

        #region Emotions

        /// <summary>
        /// Set the icon to be displayed for this game entity until changed again.
        /// </summary>
        /// <param name="emotion"></param>
        public void Emote(Emotion.EmotionType emotion)
        {
            if (mEmoticon != null)
            {
                mEmoticon.EmotionIcon = emotion;
            }
        }

        /// <summary>
        /// Set the icon to be displayed for this game entity for a specific length of time.
        /// </summary>
        public void Emote(Emotion.EmotionType emotion, global::System.TimeSpan emoteLength)
        {
            if (mEmoticon != null)
            {
                mEmoticon.SetEmotion(emotion, emoteLength);
            }
        }

        #endregion

        /// <summary>
        /// Every entity is tested against trigger zones; only entities spawned as the player are
        /// also tested against transition zones.
        /// </summary>
        protected virtual void DetectMetadataCollisions()
        {
            List<MetadataRegion> regions = ManticoreEngine.GOM.FindRegionsByType(MetadataRegion.RegionType.TriggerZone);
            
            if (mSpawnType == EntityStubXML.SpawnType.Player)
            {
                regions.AddRange(ManticoreEngine.GOM.FindRegionsByType(MetadataRegion.RegionType.TransitionZone));
            }

            for (int i = 0; i < regions.Count; i++)
            {
                regions[i].DetectIntersectionWith(this);
            }
        }

        #endregion

        #region Physics

        protected virtual void UpdateMovePhysics(GameTime gameTime)
        {
            if (mMovePhysics != null)
            {
                mMovePhysics.Update(gameTime);
            }
        }

        /// <summary>
        /// Object collisions are skipped during the hit cooldown, while surface collisions are
        /// always resolved. Touching a ceiling, wall or ground switches to the state named in the
        /// ChangeStateOnSurfaceTouch property, if present, and does so again on each frame the
        /// contact lasts.
        /// </summary>
        protected virtual void UpdateCollisionPhysics(GameTime gameTime)
        {
            if (mCollidePhysics != null)
            {
                mCollidePhysics.Update(gameTime);

                if (mHitCooldownTimer == 0)
                {
                    mCollidePhysics.HandleObjectCollision(mMovePhysics, mPhysicsRecord, gameTime);
                }

                mCollidePhysics.HandleSurfaceCollision(mMovePhysics, mPhysicsRecord, gameTime);

                // NOTE: This will force a state change whenever
                // we get into a surface collision.  This should only happen for a few objects.
                if (mPhysicsRecord.CollidingWithCeiling || mPhysicsRecord.CollidingWithWall || mPhysicsRecord.CollidingWithGround)
                {
                    if (mProperties.ContainsProperty("ChangeStateOnSurfaceTouch") == true)
                    {
                        string stateName = mProperties["ChangeStateOnSurfaceTouch"].Content;

                        Script_ChangeState(stateName);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the base response into the shared extended data, then scales the attack force by
        /// a directional vector from VectorLib built from the other entity and this one. The same
        /// instance is updated and returned on every call.
        /// </summary>
        public override CollisionData GetCollisionResponse(BaseEntity collisionWith)
        {
            mCollisionDataEx.UpdateExData(base.GetCollisionResponse(collisionWith));

            // NOTE: This is overwriting the AttackResponse.Force as well artificially.
            Vector2 force = mCollisionDataEx.AttackResponse.Force * VectorLib.GetDirectionalVector(VectorLib.GetInverseVectorBetween(collisionWith, this));
            mCollisionDataEx.AttackResponse.UpdateBasicInfo(force, mCollisionDataEx.AttackResponse.RotationalSpeed);

            return mCollisionDataEx;
        }

        /// <summary>
        /// Nothing at all happens while the cooldown runs, including the base handling. The data is
        /// cast with as, so it must be a CollisionDataEx. Responses apply only when the source is
        /// on another team or has no team; only attack collisions restart the cooldown, and base
        /// handling runs whether or not the team test passed.
        /// </summary>
        public override void HandleCollisionWith(CollisionData collisionData, CollisionData.CollisionFlags collisionTypeFlags)
        {
            if (mHitCooldownTimer == 0)
            {
                CollisionDataEx tData = collisionData as CollisionDataEx;
                if (tData.SourceEntity != null)
                {
                    if (tData.SourceEntity.EntityTeam != EntityTeam || tData.SourceEntity.EntityTeam == Team.NoTeam)
                    {
                        if ((collisionTypeFlags & CollisionData.CollisionFlags.Attack) != 0)
                        {
                            ApplyAttackResponse(tData);

                            mHitCooldownTimer = mHitCooldownSetting;
                        }
                        else
                        {
                            ApplyCollisionResponse(tData);
                        }
                    }
                }

                base.HandleCollisionWith(collisionData, collisionTypeFlags);
            }
        }

        /// <summary>
        /// Pushes by the attack force only when both physics components exist and collision physics
        /// marks the entity as pushable.
        /// </summary>
        protected virtual void ApplyAttackResponse(CollisionDataEx data)
        {
            if (mMovePhysics != null && mCollidePhysics != null && mCollidePhysics.Pushable == true)
            {
                mMovePhysics.SuperPush(data.AttackResponse.Force.X, data.AttackResponse.Force.Y);
            }
        }

        /// <summary>
        /// Empty hook for non-attack collisions; derived classes override it.
        /// </summary>
        protected virtual void ApplyCollisionResponse(CollisionDataEx data)
        {

        }
        #endregion

        #region Accessors

        public Stats EntityStats
        {
            get { return mStats; }
        }

        public Direction IntendedDirection
        {
            set { mIntendedDirection = value; }
            get { return mIntendedDirection; }
        }

        public bool ManualDirectionControl
        {
            set { mUpdateOption_ManualDirectionControl = value; }
            get { return mUpdateOption_ManualDirectionControl; }
        }

        #endregion
    }
}
