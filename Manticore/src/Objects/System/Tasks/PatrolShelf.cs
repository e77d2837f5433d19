/*
 * Remembers, per entity name, whether its patrol route is reversed, through a lazily created
 * shared Instance. TASK_PatrolPoints writes it when a route flips and reads it in Initialize, so a
 * new patrol task for that name resumes in the same direction.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Tasks
{
    public class PatrolShelf
    {
        #region Singleton stuff
        private static PatrolShelf mInstance;

        public static PatrolShelf Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new PatrolShelf();
                }
                return mInstance;
            }
        }
        #endregion Singleton stuff

        private Dictionary<String, Boolean> mPatrolInfo;

        public PatrolShelf()
        {
            mPatrolInfo = new Dictionary<string, bool>();
        }

        public void ShelfPatrol(String entityName, Boolean routeReversed)
        {
            // Adds or overwrites, so only the latest direction is kept.
            if(!mPatrolInfo.ContainsKey(entityName))
            {
                mPatrolInfo.Add(entityName, routeReversed);
            }
            else
            {
                mPatrolInfo[entityName] = routeReversed;
            }
        }

        /// <summary>
        /// Returns null for names never shelved, letting callers tell that apart from a stored
        /// false.
        /// </summary>
        public Boolean? GetReversedState(String entityName)
        {
            if (mPatrolInfo.ContainsKey(entityName))
            {
                return mPatrolInfo[entityName];
            }
            else
            {
                return null;
            }
        }
    }
}
