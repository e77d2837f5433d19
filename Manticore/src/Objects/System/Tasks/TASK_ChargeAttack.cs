/*
 * Drives a host entity horizontally toward a target entity and switches it to an attack state once
 * it is within range. Charging steers by the target's X position, re-checking direction and range
 * every CheckInterval milliseconds. It hands the host to the patrol task when the target is gone
 * or LeashTime runs out. Attacking pauses the task, and ResumeTask, like StartTask, puts it back
 * into charging.
 */
using Microsoft.Xna.Framework;
using Manticore.Movement;
using Manticore.Objects.System.Movement;

namespace Manticore.Objects.System.Tasks
{
    public class TASK_ChargeAttack : Task
    {
        enum State
        {
            Charging,
            Attacking
        }

        State mState;
        float mAttackDistance;
        EntityHandle mTargetEntity;

        Vector2 mMoveVelocity;
        Vector2 mLastMoveVelocity;
        /// <summary>
        /// Milliseconds between direction and range checks. Example at 16 ms frames: the check
        /// fires on the 19th frame, at 304 ms.
        /// </summary>
        const int CheckInterval = 300;
        /// <summary>
        /// Milliseconds of charging after which the host gives up and patrols; this is counted
        /// separately from the check timer and restarts whenever charging begins.
        /// </summary>
        const int LeashTime = 8000;
        int mElapsedTime;
        int mChargeTime;

        /// <summary>
        /// Attack range comes from the AttackRange property, or 100 if it is absent. A MoveSpeedX
        /// property overrides the speed and is also written back as the host's MaxMoveVelocityX.
        /// Vertical speed is always zero.
        /// </summary>
        public TASK_ChargeAttack(EntityHandle automatedHost)
            : base(automatedHost)
        {
            mState = State.Charging;

            if (mHost.Entity.Properties.ContainsProperty("AttackRange"))
            {
                mAttackDistance = mHost.Entity.Properties["AttackRange"].Number;
            }
            else
            {
                mAttackDistance = 100.0f;
            }

            mMoveVelocity = new Vector2(mHost.Entity.Movement.MaxMoveVelocityX, 0);
            if (mHost.Entity.Properties.ContainsProperty("MoveSpeedX"))
            {
                mMoveVelocity.X = mHost.Entity.Properties["MoveSpeedX"].Number;
                mHost.Entity.Movement.MaxMoveVelocityX = mMoveVelocity.X;
            }
            mLastMoveVelocity = mMoveVelocity;
            TaskName = TaskFactory.ChargeAttackTask;
        }

        /// <summary>
        /// args[1], if present, is the target; it is looked up again by name so the task holds the
        /// handle registered in EntityManager. With no second argument or no match, the target
        /// stays unset.
        /// </summary>
        public override void Initialize(object[] args)
        {
            if (args.Length > 1)
            {
                string targetName = ((BaseEntity)args[1]).Name;
                BaseEntity targetEntity = ManticoreEngine.EntityManager[targetName];
                if (targetEntity != null)
                    mTargetEntity = targetEntity.Handle;
            }
        }

        public override void StartTask()
        {
            GoToCharging();
        }

        public override void ResumeTask()
        {
            base.ResumeTask();
            GoToCharging();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (!mIsTaskComplete && !mPaused)
            {
				if (!mTargetEntity.EntityExists)
					StopTask();
				
                switch (mState)
                {
                    case State.Charging:
                        DoCharging(gameTime);
                        break;

                    case State.Attacking:
                        DoAttacking(gameTime);
                        break;
                }
            }
        }

        Vector2 GetTargetPosition()
        {
            return mTargetEntity.EntityExists ? mTargetEntity.Entity.Position : Vector2.Zero;
        }

        /// <summary>
        /// Distance comes from TaskHelpers.FindDistanceToPlayer on the host position and must be
        /// strictly below mAttackDistance.
        /// </summary>
        bool IsCloseEnoughToAttack()
        {
			return TaskHelpers.FindDistanceToPlayer(mHost.Entity.Position) < mAttackDistance;
        }


        /// <summary>
        /// Does nothing when the target is gone. Prefers a RUNNING state, then WALKING, and
        /// otherwise leaves the state alone. Velocity resets to mMoveVelocity, which points right,
        /// until the next check. mElapsedTime is not reset, so the check timer carries over.
        /// </summary>
        void GoToCharging()
        {
			if (mTargetEntity.EntityExists)
			{
				if (mHost.Entity.DSM.HasState("RUNNING"))
					mHost.Entity.Script_ChangeState("RUNNING");
				else if (mHost.Entity.DSM.HasState("WALKING"))
					mHost.Entity.Script_ChangeState("WALKING");

	            mLastMoveVelocity = mMoveVelocity;
	            mChargeTime = 0;
	            mState = State.Charging;
			}
        }

        void GoToAttack()
        {
            if (mTargetEntity.EntityExists)
            {
                mHost.Entity.Script_ChangeState("ATTACK1");
                mState = State.Attacking;
            }
            else
            {
                StopTask();
            }
        }

        void DoCharging(GameTime gameTime)
        {
			Vector2 target = Vector2.Zero;
            // Both timers add only the Milliseconds component of the frame time.
            mElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
            mChargeTime += gameTime.ElapsedGameTime.Milliseconds;
			if (mTargetEntity.EntityExists)
			{
            	target = GetTargetPosition();

	            if (mChargeTime >= LeashTime)
	            {
	                // On leash expiry the patrol task receives this task as its second argument;
	                // the move below still runs this frame.
	                mHost.Entity.Script_ExecuteTask(TaskFactory.PatrolTask, new object[] { mHost.Entity, this });
	            }
	            else if (mElapsedTime >= CheckInterval)
	            {
	                // Example: with speed 3, a host at x=200 and a target at x=100 gives velocity
	                // (-3, 0) and left facing. Equal X keeps the previous velocity and facing.
	                if (target.X < mHost.Entity.Position.X)
	                {
	                    mLastMoveVelocity = mMoveVelocity;
	                    mLastMoveVelocity.X = -mLastMoveVelocity.X;
	                    mHost.Entity.Facing = BaseEntity.Direction.Left;
	                }
	                else if (target.X > mHost.Entity.Position.X)
	                {
	                    mLastMoveVelocity = mMoveVelocity;
	                    mHost.Entity.Facing = BaseEntity.Direction.Right;
	                }

                	// Range is tested only on check frames, so an attack can start up to about
                	// CheckInterval late.
                	if (IsCloseEnoughToAttack())
                   		GoToAttack();

	                mElapsedTime = 0;
				}

	            mHost.Entity.Script_Move(mLastMoveVelocity);
            }
			else
				mHost.Entity.Script_ExecuteTask(TaskFactory.PatrolTask, new object[] { mHost.Entity, this });
        }

        /// <summary>
        /// Update calls this only while the task is not paused, so on that path it asks the host to
        /// pause the task.
        /// </summary>
        void DoAttacking(GameTime gameTime)
        {
            if (mPaused)
                GoToCharging();
            else
                mHost.Entity.Script_PauseTask();
        }
    }
}
