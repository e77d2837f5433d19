/*
 * Task that watches for a player near its host. It accumulates frame time and, about every 90 ms,
 * checks the distance to the player. When one is inside the detect range, it starts a
 * "CHARGEATTACK" task against the closest player.
 */
using Microsoft.Xna.Framework;
using Manticore.Level;

namespace Manticore.Objects.System.Tasks
{
    public class TASK_Guard : Task
    {
        private const int CheckInterval = 90;

        public float mDetectDistance;
        
        public int mElapsedIntervalTime;
        
        public TASK_Guard(EntityHandle automatedHost)
            : base(automatedHost)
        {
            mElapsedIntervalTime = 0;
            
            // The host entity must exist when the task is built, since its properties are read
            // here. Without a "DetectRange" property the range is 300.
            if (mHost.Entity.Properties.ContainsProperty("DetectRange"))
            {
                mDetectDistance = mHost.Entity.Properties["DetectRange"].Number;
            }
            else
            {
                mDetectDistance = 300;
            }
            TaskName = "GUARD";
        }

        private bool FoundPlayer()
        {
            var entity = mHost.Entity;
           
            // The comparison is strict, so a player exactly at the detect distance is not
            // detected.
            return TaskHelpers.FindDistanceToPlayer(entity.Position) < mDetectDistance;
        }
        
        private void GoToFoundEnemy()
        {
            var player = TaskHelpers.FindClosestPlayer(mHost.Entity.Position);
            if ( player != null)
               mHost.Entity.Script_ExecuteTask("CHARGEATTACK", new object[] { mHost.Entity, player });
         }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // TimeSpan.Milliseconds is only the millisecond component (0–999), so a 1.2 s frame
            // adds 200, not 1200.
            mElapsedIntervalTime += gameTime.ElapsedGameTime.Milliseconds;
            

            if (mElapsedIntervalTime >= CheckInterval)
            {
                if (FoundPlayer())
                {
                    GoToFoundEnemy();

                }

                // The timer is reset to 0 rather than reduced by the interval, so any overshoot is
                // dropped. At 16 ms frames the check runs every 6th frame, about every 96 ms.
                mElapsedIntervalTime = 0;
            }
        }


    }
}
