/*
 * Drives an entity toward a target entity by moving it on each update at a fixed speed whose signs
 * are re-aimed about every 300 ms. The constructor takes that speed from the host's maximum
 * horizontal velocity, overridden by the MoveSpeedX and MoveSpeedY properties when present.
 * Initialize picks the target by looking up the second argument's name in the entity manager.
 * StartTask and ResumeTask put the host into a RUNNING or WALKING state. Once the target no longer
 * exists, the task stops and asks the host to execute PATROL.
 */
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Tasks
{
    /// <summary>
    /// An enemy habit that will charge at a target game object until killed
    /// </summary>
    public class TASK_Charge : Task
    {
        /// <summary>
        /// Milliseconds between re-aims; between checks, the host keeps moving with the last
        /// computed velocity.
        /// </summary>
        private const int CheckInterval = 300;
        private EntityHandle mTargetEntity;
        private Vector2 mMoveVelocity;
        private Vector2 mLastMoveVelocity;
        private int mElapsedTime;

        public TASK_Charge(EntityHandle automatedHost) : base(automatedHost)
        {
            // Vertical speed starts at 0, so without MoveSpeedY the host charges only
            // horizontally.
            mMoveVelocity = new Vector2(mHost.Entity.Movement.MaxMoveVelocityX, 0);

            if (mHost.Entity.Properties.ContainsProperty("MoveSpeedX"))
            {
                mMoveVelocity.X = mHost.Entity.Properties["MoveSpeedX"].Number;
                // The host's maximum velocity is set to the property value, so both hold the same
                // speed.
                mHost.Entity.Movement.MaxMoveVelocityX = mMoveVelocity.X;
            }
            if (mHost.Entity.Properties.ContainsProperty("MoveSpeedY"))
            {
                mMoveVelocity.Y = mHost.Entity.Properties["MoveSpeedY"].Number;
                mHost.Entity.Movement.MaxMoveVelocityY = mMoveVelocity.Y;
            }

            mLastMoveVelocity = mMoveVelocity;
            this.TaskName = "CHARGE";
        }

        /// <summary>
        /// Initializes the charge task
        /// </summary>
        /// <param name="args">The arguments to the task</param>
        public override void Initialize(object[] args)
        {
            if (args.Length > 1)
            {
                // args[1] must be a BaseEntity, or the cast throws InvalidCastException.
                // GuardAndChase passes the closest player here and the host at index 0.
                string entityName = ((BaseEntity)args[1]).Name;
                BaseEntity entity = ManticoreEngine.EntityManager[entityName];
                // An unknown name leaves mTargetEntity as it was.
                if (entity != null)
                    mTargetEntity = entity.Handle;
            }
        }

        /// <summary>
        /// Starts this task
        /// </summary>
        public override void StartTask()
        {
            this.GoToCharging();
        }

        public override void ResumeTask()
        {
            base.ResumeTask();
            GoToCharging();
        }

        /// <summary>
        /// Updates charge status
        /// </summary>
        /// <param name="gameTime">timing information</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!mIsTaskComplete && !mPaused)
            {
                if (!mTargetEntity.EntityExists)
                    StopTask();
                DoCharging(gameTime);
            }
        }

        /// <summary>
        /// Gets the position of the target entity
        /// </summary>
        /// <returns></returns>
        private Vector2 GetTargetPosition()
        {
            if (mTargetEntity.EntityExists)
            {
                return mTargetEntity.Entity.Position;
            }
            else
                return Vector2.Zero;
        }

        /// <summary>
        /// Gets the animation and velocity set for the charge task
        /// </summary>
        private void GoToCharging()
        {
            if (mTargetEntity.EntityExists)
            {
                if (mHost.Entity.DSM.HasState("RUNNING"))
                    mHost.Entity.Script_ChangeState("RUNNING");
                else if (mHost.Entity.DSM.HasState("WALKING"))
                    mHost.Entity.Script_ChangeState("WALKING");
                mLastMoveVelocity = mMoveVelocity;
            }
        }

        /// <summary>
        /// Moves the host towards the target
        /// </summary>
        /// <param name="gameTime"></param>
        private void DoCharging(GameTime gameTime)
        {
            // TimeSpan.Milliseconds is the millisecond component of the elapsed time. Until the
            // first check is reached, the host moves with the unsigned base velocity.
            mElapsedTime += gameTime.ElapsedGameTime.Milliseconds;

            if (mTargetEntity.EntityExists)
            {
                Vector2 targetPos = GetTargetPosition();
                if (mElapsedTime >= CheckInterval)
                {
                    // Each check restarts from the unsigned base speed, so the signs depend only
                    // on where the target is now. With speed (4, 2) and a target at smaller X and
                    // Y, the result is (-4, -2).
                    mLastMoveVelocity = mMoveVelocity;
                    if (targetPos.X < mHost.Entity.Position.X)
                    {
                        mLastMoveVelocity.X = -mLastMoveVelocity.X;
                        mHost.Entity.Facing = BaseEntity.Direction.Left;
                    }
                    else if (targetPos.X > mHost.Entity.Position.X)
                        mHost.Entity.Facing = BaseEntity.Direction.Right;

                    if (targetPos.Y < mHost.Entity.Position.Y)
                        mLastMoveVelocity.Y = -mLastMoveVelocity.Y;

                    mElapsedTime = 0;
                }
                // The host moves on every update with the velocity from the last check, so its
                // direction can lag the target by up to one interval.
                mHost.Entity.Script_Move(mLastMoveVelocity);
            }
            else
            {
                // Passes the host and this task, the same argument layout GuardAndChase uses when
                // it starts CHARGE.
                mHost.Entity.Script_ExecuteTask("PATROL", new object[] { mHost.Entity, this });
            }
        }
    }
}
