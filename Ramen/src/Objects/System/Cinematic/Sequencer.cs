/*
 * Plays a list of scenes one after another. Scenes are queued with AddScene, BeginPlayback resets
 * to the first one, and each Update either advances the current scene or, once it stops running,
 * swaps in the next. PreInitAllScenes decides whether all scenes are initialized at once when
 * playback starts or one at a time as each is reached, so it must be set before BeginPlayback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Manticore;

namespace Ramen.Objects.System.Cinematic
{
    public class Sequencer
    {
        private bool mRunning;
        private bool mPreInitAllScenes;

        private List<Scene> mScenes;
        private Scene mCurrentScene;

        private int mNextSceneIndex;

        public Sequencer()
        {
            mScenes = new List<Scene>();
            mCurrentScene = null;
            mNextSceneIndex = 0;
            mPreInitAllScenes = false;
        }

        public void AddScene(Scene scene)
        {
            mScenes.Add(scene);
        }

        public void BeginPlayback()
        {
            mRunning = true;
            mNextSceneIndex = 0;

            if (mPreInitAllScenes)
            {
                foreach (Scene scene in mScenes)
                {
                    scene.Initialize();
                }
            }

            mCurrentScene = GetNextScene();
        }

        /// <summary>
        /// Post-increments the index so the next call moves on; past the end it returns null, which
        /// Update reads as the end of playback.
        /// </summary>
        private Scene GetNextScene()
        {
            if (mNextSceneIndex < mScenes.Count)
            {
                Scene next = mScenes[mNextSceneIndex++];
                
                if(!mPreInitAllScenes)
                {
                    next.Initialize();
                }

                return next;
            }

            return null;
        }

        public void Update(GameTime gameTime)
        {
            if (mRunning)
            {
                if (mCurrentScene != null)
                {
                    if (mCurrentScene.IsRunning)
                    {
                        mCurrentScene.Update(gameTime);
                    }
                    else
                    {
                        // The new scene gets its first Update on the following call, not on this
                        // one.
                        mCurrentScene = GetNextScene();
                    }
                }
                else
                {
                    // With an empty list, playback ends on the first Update after BeginPlayback.
                    mRunning = false;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                return mRunning;
            }
        }

        public bool PreInitAllScenes
        {
            get
            {
                return mPreInitAllScenes;
            }

            set
            {
                mPreInitAllScenes = value;
            }
        }
    }
}
