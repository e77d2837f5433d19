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
    public class TASK_Patrol : Task
    {
        /// <summary> The check interval in milliseconds </summary>
        private const int CheckInterval = 90;

        private enum State
        {
            Walking,
        }

        /// <summary>Initializes a new instance of the <see cref="TASK_Patrol" /> class.</summary>
        /// <param name="automatedHost">The automation host.</param>
        public TASK_Patrol(EntityHandle automatedHost) : base(automatedHost)
        {
            mState = State.Walking;
            mPatrolDir = BaseEntity.Direction.Left;
            mElapsedTime = 0;
            mElapsedDistance = 0.0f;
            mLastXPosition = automatedHost.Entity.Position.X;

            float tempSpeed = mHost.Entity.Movement.MaxMoveVelocityX/2.0f;
            mPatrolSpeed = new Vector2(tempSpeed, 0);

            if (mHost.Entity.Properties.ContainsProperty("DetectRange"))
                mDetectDistance = mHost.Entity.Properties["DetectRange"].Number;
            else
                mDetectDistance = 300.0f;

            TaskName = "PATROL";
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

            if (!mIsTaskComplete && !mPaused)
            {
                switch (mState)
                {
                    case State.Walking: DoWalking(gameTime); break;
                }
            }
        }

        /// <summary>Determines whether there is a floor ahead of the entity.</summary>
        /// <returns></returns>
        private bool IsThereFloorAhead()
        {
            BaseEntity entity = mHost.Entity;
            Vector2 checkPoint = entity.Position;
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

        /// <summary>Goes to found enemy.</summary>
        private void GoToFoundEnemy()
        {
            // Hand the closest player over to the charge attack task.

            BaseEntity player = TaskHelpers.FindClosestPlayer(mHost.Entity.Position);
            if (player != null)
            {
                // The host and the closest player are handed to the charge attack task as its
                // arguments.
                mHost.Entity.Script_ExecuteTask("CHARGEATTACK", new object[] { mHost.Entity, player });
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

                // Checks run about every 90 ms; zero horizontal progress over that span counts as
                // a wall.
                if (mElapsedTime >= TASK_Patrol.CheckInterval)
                {
                    mElapsedTime = 0;
                    mElapsedDistance = Math.Abs(mHost.Entity.Position.X - mLastXPosition);
                    mLastXPosition = mHost.Entity.Position.X;
                    
                    if (mElapsedDistance == 0)
                    {
                        // There is an obstruction ahead so change the direction
                        ChangeDirection();
                    }

                    // Patrolling carries on after the hand-off; the floor check below still runs
                    // in the same pass.
                    if (FoundPlayer())
                    {
                        GoToFoundEnemy();
                    }

                    // If this turn and the blocked turn above both happen in one pass, they cancel
                    // out.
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
        private float mLastXPosition;
        #endregion Member Variables
    }

}
