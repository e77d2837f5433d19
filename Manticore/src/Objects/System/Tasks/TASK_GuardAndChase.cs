using System;
using Microsoft.Xna.Framework;
using Manticore.Level;

namespace Manticore.Objects.System.Tasks
{
    /// <summary>
    /// Guards area until player comes within range. Once close, it will start charge towards the player
    /// </summary>
    public class TASK_GuardAndChase : Task
    {
        /// <summary>
        /// Checks for players about every 90 ms rather than every frame.
        /// </summary>
        private const int CheckInterval = 90;
        public float mDetectDistance;
        public int mElapsedIntervalTime;

        /// <summary>
        /// Creates a guard and chase task
        /// </summary>
        /// <param name="automatedHost">The automated entity performing this task</param>
        public TASK_GuardAndChase(EntityHandle automatedHost) : base(automatedHost)
        {
            mElapsedIntervalTime = 0;
            if (mHost.Entity.Properties.ContainsProperty("DetectRange"))
            {
                mDetectDistance = mHost.Entity.Properties["DetectRange"].Number;
            }
            else
            {
                // Detection range is 300 world units unless the entity has a DetectRange property.
                mDetectDistance = 300;
            }
            this.TaskName = "GUARDANDCHASE";
        }

        /// <summary>
        /// Checks to see if the player has come within range
        /// </summary>
        /// <returns>True if the player is within detect range, False otherwise</returns>
        private bool FoundPlayer()
        {
            BaseEntity entity = mHost.Entity;
            // The range check is strictly less than, so a player exactly at DetectRange is not
            // detected.
            return TaskHelpers.FindDistanceToPlayer(entity.Position) < mDetectDistance;
        }

        /// <summary>
        /// Executes the charge command on the closes player if detected
        /// </summary>
        private void GoToFoundEnemy()
        {
            BaseEntity closestPlayer = 
                TaskHelpers.FindClosestPlayer(mHost.Entity.Position);
            if (closestPlayer != null)
                mHost.Entity.Script_ExecuteTask("CHARGE", new Object[] { mHost.Entity, closestPlayer });
        }

        /// <summary>
        /// Updates the task
        /// </summary>
        /// <param name="gameTime">Game timing information</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            mElapsedIntervalTime += gameTime.ElapsedGameTime.Milliseconds;
            
            if (mElapsedIntervalTime >= CheckInterval)
            {
                if (FoundPlayer())
                    GoToFoundEnemy();
                // The timer resets whether or not a player was found, so any leftover time past
                // the interval is dropped.
                mElapsedIntervalTime = 0;
            }
        }
    }
}
