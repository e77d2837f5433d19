/*
 * Runs a timed cutscene. Each Update adds the frame's milliseconds to the elapsed time, lets the
 * subclass update through UpdateScene, then fires at most one due trigger through
 * KeyframeTriggered. Only the head trigger is checked; the rest wait in a list consumed in
 * insertion order, so triggers must be added in ascending time order. Once elapsed time reaches
 * the runtime, Update does nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Cinematic
{
    public class Scene
    {
        #region Constructors
        public Scene(int runtime)
        {
            mElapsedTime = 0;
            mRuntime = runtime;
            mTriggers = new List<KeyframeTrigger>();
            mNextTrigger = null;
        }
        #endregion

        #region Public Methods
        public virtual void Initialize()
        {
            mElapsedTime = 0;
            Manticore.ManticoreEngine.Camera.SetPosition(0, 0);
        }

        public void AddTrigger(KeyframeTrigger keyframe)
        {
            // The first trigger added becomes the one due next; later ones go into the list that
            // GetNextTrigger walks.
            if (mNextTrigger == null)
            {
                mNextTrigger = keyframe;
                return;
            }
            
            mTriggers.Add(keyframe);
        }
        #endregion
        #region Framework Methods
        protected KeyframeTrigger GetNextTrigger()
        {
            if (mNextTriggerIndex < mTriggers.Count)
            {
                return mTriggers[mNextTriggerIndex++];
            }
            return null;
        }

        public void Update(GameTime gameTime)
        {
            if (IsRunning)
            {
                mElapsedTime += gameTime.ElapsedGameTime.Milliseconds;
                UpdateScene(gameTime);
                // Only one trigger fires per call; if two are due in the same frame, the second
                // fires on the next Update.
                if (mNextTrigger != null && mNextTrigger.TriggerTime <= mElapsedTime)
                {
                    KeyframeTriggered(mNextTrigger.TriggerStateId);
                    mNextTrigger = GetNextTrigger();
                }
            }
        }

        protected virtual void UpdateScene(GameTime gameTime)
        {

        }

        protected virtual void KeyframeTriggered(int id)
        {

        }
        #endregion
        #region Properties
        public bool IsRunning
        {
            get { return mElapsedTime < mRuntime; }
        }

        public KeyframeTrigger NextTrigger
        {
            get { return mNextTrigger; }
        }
        #endregion
        #region Member Variables
        protected int mElapsedTime;
        protected int mRuntime;
        protected List<KeyframeTrigger> mTriggers;
        protected KeyframeTrigger mNextTrigger;
        protected int mNextTriggerIndex;
        #endregion
    }//Scene
}//Ramen.Objects.System.Cinematic
