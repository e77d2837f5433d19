using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Manticore.Physics;

namespace Manticore.Objects.System.Tasks
{
    /// <summary>
    /// The task which allows an enemy or otherwise to patrol the general vicinity
    /// it is stationed in.  It will turn back around from a set of predetermined
    /// boundaries which it cannot go out of bounds of
    /// </summary>
    public class TASK_PatrolAndAttack : Task
    {
        /// <summary>
        /// The check interval in milliseconds
        /// </summary>
        private const int CheckInterval = 90;
        /// <summary>
        /// The default time between attacks, in milliseconds.
        /// </summary>
        private const int DefaultFiringRate = 1200;

        private enum State
        {
            Walking,
            Attacking
        }

        /// <summary>Initializes a new instance of the <see cref="TASK_PatrolAndAttack" /> class.</summary>
        /// <param name="automatedHost">The automation host.</param>
        public TASK_PatrolAndAttack(EntityHandle automatedHost) : base(automatedHost)
        {
            mState = State.Walking;
            mPatrolDir = BaseEntity.Direction.Left;
            mElapsedTime = 0;
            mElapsedDistance = 0.0f;
            mElapsedTimeAfterAttack = 0;
            mLastXPosition = automatedHost.Entity.Position.X;

            // Patrol speed is half the host's max horizontal move velocity; with the default of 2
            // it is 1.
            float tempSpeed = mHost.Entity.Movement.MaxMoveVelocityX / 2.0f;
            mPatrolSpeed = new Vector2(tempSpeed, 0);

            // An entity property overrides the default detection distance of 300.
            if (mHost.Entity.Properties.ContainsProperty("DetectRange"))
                mDetectDistance = mHost.Entity.Properties["DetectRange"].Number;
            else
                mDetectDistance = 300.0f;

            // An entity property overrides the default time between attacks.
            if (mHost.Entity.Properties.ContainsProperty("AttackRate"))
                mAttackRate = mHost.Entity.Properties["AttackRate"].Number;
            else
                mAttackRate = DefaultFiringRate;

            TaskName = "PATROLANDATTACK";
        }

        #region Task Methods
        /// <summary>Starts the current task.</summary>
        public override void StartTask()
        {
            GoToWalking();
        }

        /// <summary>Resumes the task.</summary>
        public override void ResumeTask()
        {
            base.ResumeTask();
            GoToWalking();
        }

        /// <summary>Updates the current task's logic.</summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Attack timestep
            if (mElapsedTimeAfterAttack > 0)
            {
                // The cooldown counts down in milliseconds and stops at zero. It runs even while
                // the task is paused or complete.
                mElapsedTimeAfterAttack -= gameTime.ElapsedGameTime.Milliseconds;

                if (mElapsedTimeAfterAttack <= 0)
                    mElapsedTimeAfterAttack = 0;
            }

            if (!mIsTaskComplete && !mPaused)
            {
                switch(mState)
                {
                    case State.Walking:
                        DoWalking(gameTime); break;
                    case State.Attacking:
                        DoAttack(gameTime); break;
                }
            }
        }

        /// <summary>Determines whether there is a floor ahead of the entity.</summary>
        /// <returns></returns>
        private bool IsThereFloorAhead()
        {
            BaseEntity entity = mHost.Entity;
            Vector2 checkPoint = entity.Position;
            // The probe point sits half a cell width plus 8 ahead in the facing direction and half
            // a cell height plus 1 below the position. For a 32 by 48 cell that is 24 ahead and 25
            // below.
            float xOffset = (entity.Sprite.AnimationControl.CurrentCell.Width / 2) + 8.0f;
            float yOffset = (entity.Sprite.AnimationControl.CurrentCell.Height / 2) + 1.0f;

            if (entity.Facing == BaseEntity.Direction.Left)
                checkPoint.X -= xOffset;
            else if (entity.Facing == BaseEntity.Direction.Right)
                checkPoint.X += xOffset;

            checkPoint.Y += yOffset;

            return TaskHelpers.IsPointIntersectingWithASurface(checkPoint);
        }

        /// <summary>Determines whether the player is near the host</summary>
        /// <returns></returns>
        private bool FoundPlayer()
        {
            BaseEntity entity = mHost.Entity;
            return (TaskHelpers.FindDistanceToPlayer(entity.Position) < mDetectDistance);
        }

        /// <summary>Changes the direction the host is facing.</summary>
        private void ChangeDirection()
        {
            if (mPatrolDir == BaseEntity.Direction.Left)
            {
                mPatrolDir = BaseEntity.Direction.Right;
                mHost.Entity.Facing = BaseEntity.Direction.Right;
            }
            else if (mPatrolDir == BaseEntity.Direction.Right)
            {
                mPatrolDir = BaseEntity.Direction.Left;
                mHost.Entity.Facing = BaseEntity.Direction.Left;
            }

            mElapsedDistance = 1.0f;
        }

        /// <summary>Goes to walking.</summary>
        private void GoToWalking()
        {
            mState = State.Walking;
            mHost.Entity.Script_ChangeState("WALKING");
            mElapsedDistance = 1.0f;
        }

        private void GoToAttack()
        {
            // An attack starts only after the cooldown reaches zero. The state turns to Attacking
            // even when no player is found; DoAttack then returns to walking once the current
            // animation finishes.
            if (mElapsedTimeAfterAttack == 0)
            {
                mState = State.Attacking;

                BaseEntity player = TaskHelpers.FindClosestPlayer(mHost.Entity.Position);
                if (player != null)
                {
                    // Set host state to attacking
                    mHost.Entity.Script_ChangeState("ATTACK1");
                    // The cooldown restarts only when the attack animation is actually started.
                    mElapsedTimeAfterAttack = mAttackRate;
                }
            }
        }

        private void DoAttack(GameTime gameTime)
        {
            // The host goes back to walking once the attack animation has finished.
            if (mHost.EntityExists && mHost.Entity.Sprite.AnimationControl.IsDoneAnimating)
            {
                GoToWalking();
            }
        }

        /// <summary>Does the walking operation and behavior.</summary>
        /// <param name="gameTime">The game time.</param>
        private void DoWalking(GameTime gameTime)
        {
            if (mHost.EntityExists)
            {
                // Walks at the patrol speed in the patrol direction; the checks below turn it.
                mHost.Entity.Script_Move(mPatrolDir == BaseEntity.Direction.Left ? -mPatrolSpeed : mPatrolSpeed);
                mElapsedTime += gameTime.ElapsedGameTime.Milliseconds;

                // Checks run about every 90 ms instead of every frame. If the host made no
                // horizontal progress over that span, it is taken to be blocked.
                if (mElapsedTime >= TASK_PatrolAndAttack.CheckInterval)
                {
                    mElapsedTime = 0;
                    mElapsedDistance = Math.Abs(mHost.Entity.Position.X - mLastXPosition);
                    mLastXPosition = mHost.Entity.Position.X;

                    if (mElapsedDistance == 0)
                    {
                        // There is an obstruction ahead so change the direction
                        ChangeDirection();
                    }

                    // If both the blocked check and the ledge check turn the host in the same
                    // pass, the two turns cancel and it keeps its direction.
                    if (FoundPlayer())
                    {
                        GoToAttack();
                    }

                    if (!IsThereFloorAhead())
                    {
                        // Turn around if there is no floor ahead
                        ChangeDirection();
                    }
                }
            }
            else
            {
                // A destroyed host ends the task.
                StopTask();
            }
        }

        #endregion Task Methods

        #region Member Variables
        private State mState;
        private BaseEntity.Direction mPatrolDir;
        private int mElapsedTime;
        private Vector2 mPatrolSpeed;
        private float mDetectDistance;
        private float mElapsedDistance;
        private int mElapsedTimeAfterAttack;
        private float mLastXPosition;
        private int mAttackRate;
        #endregion Member Variables
    }
}
