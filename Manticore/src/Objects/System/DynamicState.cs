using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System
{
    /*
     * DynamicState is a singular operative state in conjunction with a DynamicStateMachine (DSM).
     * It operates with the entity exclusively in terms of its animations using the animation name 
     * given 
     */
    public class DynamicState
    {
        // Reference to the state machine that is using this state only
        protected DynamicStateMachine mHostMachine;

        // Info for this state that is itself attached to an EntityHandle
        protected DynamicStateInfo mStateInfo;

        // The script processor that executes the internal logic for the current active state
        protected ScriptProcessor mScriptProc;

        // The entity handle for the owner of this state machine
        protected EntityHandle mHost;

        // Flag to hold that the script has completed
        protected bool mCompletedScript;

        // Create from an existing entity handle and a defined state info
        public DynamicState(DynamicStateInfo info, EntityHandle entityHandle,
                                DynamicStateMachine hostMachine)
        {
            mStateInfo = info;
            mHost = entityHandle;
            mHostMachine = hostMachine;
            mCompletedScript = false;
            // The processor is bound to the entity the handle points at when the state is built;
            // Clone builds a new one for the new host.
            mScriptProc = new ScriptProcessor(mHost.GetEntity());
            ProcessAndLoadScript();
        }

        // Loads, backlogs, and processes a script that this state will run during execution
        private void ProcessAndLoadScript()
        {
            // Loaded once per construction; ResetState replays this script rather than loading it
            // again.
            mScriptProc.LoadScript(mStateInfo.StateName, mStateInfo.Script, true);
        }

        // Clones this entire state without me having to pass in the script processor
        public DynamicState Clone(EntityHandle newHost, DynamicStateMachine newMachine)
        {
            // Only the state info is shared; the clone gets its own processor and starts with the
            // completed flag cleared.
            return new DynamicState(mStateInfo, newHost, newMachine);
        }

        // Resets the state by replaying the state script
        public void ResetState()
        {
            mCompletedScript = false;
            mScriptProc.ReplayScript();
        }

        // Executes the logic for this state independent of the DSM
        public virtual void ExecuteState(GameTime gameTime)
        {
            // Play the animation if defined
            BaseEntity host = mHost.GetEntity();
            if (!string.IsNullOrEmpty(mStateInfo.AnimationName))
            {
                string animName = mStateInfo.AnimationName;
                // A base name gets the facing appended, with Left mapped to Right, so left and
                // right share one animation; e.g. "Walk" becomes "WalkRight" for either facing.
                if (mStateInfo.IsAnimationABaseName)
                {
                    string FacingDir = (host.Facing == BaseEntity.Direction.Left ?
                        BaseEntity.Direction.Right.ToString() : host.Facing.ToString());
                    animName += FacingDir;
                }

                // Restarting only on a name change, compared ignoring case, stops the animation
                // being reset to its first frame every update.
                if (!host.Sprite.PlayingAnimationName.Equals(animName, StringComparison.CurrentCultureIgnoreCase))
                {
                    host.Sprite.PlayAnimation(animName);
                }

                // Checks if the animation is over, and if we should kill it after it completes
                if (host.Sprite.AnimationControl.IsDoneAnimating && mStateInfo.KillOnAnimationFinish)
                {
                    // The entity is disposed but the script below still updates in this same call.
                    host.Dispose();
                }
            }

            // Apply the script to the state
            if (mScriptProc.ScriptRunning)
            {
                mScriptProc.Update(gameTime);
            }
            else
            {
                // The flag is set only once the processor stops running and is never cleared here;
                // ResetState clears it when the script is replayed.
                if (!mCompletedScript)
                {
                    mCompletedScript = true;
                }
            }
        }

        // Executes the script only portion of this state
        public void ExecuteScriptOnly(GameTime gameTime)
        {
            // Unlike ExecuteState, this skips animation handling and never sets the completed
            // flag.
            if (mScriptProc.ScriptRunning)
            {
                mScriptProc.Update(gameTime);
            }
        }

        #region Accessors

        // Grabs the name of this state for identification
        public string StateName
        {
            get
            {
                return mStateInfo.StateName;
            }
        }

        // Grabs the state info for this dynamic state
        public DynamicStateInfo StateInfo
        {
            get
            {
                return mStateInfo;
            }
        }

        // Returns if this script has completed or not
        public bool ScriptHasCompleted
        {
            get
            {
                return mCompletedScript;
            }
        }

        #endregion
    }
}
