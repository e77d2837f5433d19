/*
 * Serves as the base for a unit of work run for a host entity, which is held by handle. The
 * constructor requires the host to exist, and StopTask marks the task complete and, if the host
 * still exists, switches it to the IDLE state. Pausing is just a flag set through Paused and
 * cleared by ResumeTask, while Initialize, Update and StartTask are empty hooks for subclasses.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore.Level;
using Manticore.Objects;

namespace Manticore.Objects.System
{
    public class Task
    {
        protected EntityHandle mHost;
        protected bool mIsTaskComplete;
        protected bool mPaused;
        private string mTaskName = "Not Named";
        protected bool mInterruptable;

        /// <summary>
        /// The message text is passed as the exception's parameter name.
        /// </summary>
        public Task(EntityHandle automatableHost)
        {
            if (!automatableHost.EntityExists)
            {
                throw new ArgumentNullException("Automated entity does not exist");
            }
            mHost = automatableHost;
            mIsTaskComplete = false;
            mInterruptable = true;
        }

        public virtual void Initialize(object[] args)
        {
            
        }

        public virtual void Update(GameTime gameTime)
        { }
        public virtual void StartTask() { }
        public virtual void StopTask() 
        {
            mIsTaskComplete = true;
            if (mHost.EntityExists)
            {
                mHost.Entity.Script_ChangeState("IDLE");
            }
        }
        public virtual void ResumeTask() { mPaused = false; }

        public EntityHandle Host
        {
            get { return mHost; }
        }

        public bool Paused
        {
          get { return mPaused; }
          set{ mPaused = value;}
        }

        public bool IsTaskComplete
        {
            get { return mIsTaskComplete; }
            set { mIsTaskComplete = value; }
        }

        public string TaskName
        {
            get { return mTaskName; }
            set { mTaskName = value; }
        }

        public bool Interruptable
        {
            get { return mInterruptable; }
            set { mInterruptable = value; }
        }

    }
}
