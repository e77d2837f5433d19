/*
 * Runs an entity's named behaviour states. It builds DynamicState objects from a template and
 * tracks the current one by name. Each Update executes the current state, then the script part of
 * a STATIC state if one exists. States move the machine by calling ChangeState, which resets the
 * target state. The host is held as an EntityHandle and is used here only to pass to new states
 * and in log messages.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Level;


namespace Manticore.Objects.System
{
    public class DynamicStateMachine
    {
        #region Constants


        /// <summary>
        /// Marks a machine with no current state; Update does nothing while this is current.
        /// </summary>
        public const string NullState = "NOSTATE";
        public const string StaticState = "STATIC"; //A state, as part of the DSM, that is expected to run under other states
        /// <summary>
        /// Resolves to "IDLE" through IdleState.
        /// </summary>
        public  const string DefaultTargetState = IdleState;
       
        public const string IdleState = "IDLE";
        public const string DyingState = "DYING";
        public const string DeadState = "DEAD";

        public const string WalkingState = "WALKING";
        public const string RunningState = "RUNNING";

        public const string GetHitState = "GETHIT";
        public const string AlertState = "ALERT";

        public const string Attack1State = "ATTACK1";
        public const string Attack2State = "ATTACK2";
        public const string Attack3State = "ATTACK3";


        public const string LookAroundState = "LOOKAROUND";

        public const string GoToPatrol = "GOTOPATROL";
        public const string OnPatrol = "ONPATROL";
        #endregion


        #region Fields
        protected EntityHandle mHost;
        protected string mCurrentState;
        /// <summary>
        /// Keyed by StateName. The current state is stored as a name, so it can hold a name with no
        /// entry here; Update and the getters skip such a name instead of failing.
        /// </summary>
        protected Dictionary<string, DynamicState> mStates;
        #endregion

        #region Properties
        public EntityHandle Host { get { return mHost; } }
        public string CurrentState { get { return mCurrentState; } }
        #endregion

        #region Constructors
        public DynamicStateMachine(EntityHandle hostEntity, DynamicStateTemplateXML dstXML)
        {
            mHost = hostEntity;
            mStates = new Dictionary<string, DynamicState>();
            // A placeholder only; Initialize replaces it straight away with the template's
            // starting state.
            mCurrentState = NullState;
            Initialize(dstXML);
        }
        #endregion

        #region Update
        public virtual void Update(GameTime gameTime)
        {
            // ExecuteState may call ChangeState, so mCurrentState can differ from the state that
            // just ran. The STATIC state runs after it either way.
            if (!mCurrentState.Equals(NullState))
            {
                //At any point in this update, the state could change and call ChangeState()

                if (mStates.ContainsKey(mCurrentState))
                    mStates[mCurrentState].ExecuteState(gameTime);

                // If the current state is STATIC itself, it gets both a full ExecuteState and an
                // ExecuteScriptOnly in the same Update.
                if (mStates.ContainsKey(StaticState))
                    mStates[StaticState].ExecuteScriptOnly(gameTime);
            }
        }
        #endregion

        #region Initialize
        public void Initialize(DynamicStateTemplateXML dstXML)
        {
            // Clearing here means re-initializing discards any states added through AddState.
            mStates.Clear();

            // The name is not checked against the template's states. An unknown name leaves the
            // machine running only the STATIC state until a ChangeState succeeds. An empty name is
            // replaced by the first state added below.
            mCurrentState = dstXML.StartingState;
            foreach (DynamicStateXML dsXML in dstXML.States)
            {
                // For duplicate names the first definition wins; later ones are skipped and logged
                // as errors.
                if (!mStates.ContainsKey(dsXML.StateName))
                {
                    DynamicState newState = new DynamicState(dsXML.ToDynamicStateInfo(), mHost, this);
                    mStates.Add(newState.StateName, newState);
                    
                    if (mCurrentState == string.Empty)
                    {
                        mCurrentState = newState.StateName;
                    }
                }
                else
                {
                    ManticoreEngine.Logger.LogError(string.Format("DSM: The State: {0} could not be found in entity: {1}",
                        dsXML.StateName, mHost.EntityId));
                }
            }
        }
        #endregion

        #region Add State
        public virtual void AddState(DynamicStateInfo stateInfo)
        {
            // The duplicate check is on StateName, which is also the dictionary key.
            if (!mStates.ContainsKey(stateInfo.StateName))
            {
                DynamicState newState = new DynamicState(stateInfo, mHost, this);
               
                mStates.Add(newState.StateName, newState);
                
                //Default to Idle as a last resort; but we could never have empty string set as our current state if idle exists
                if (mStates.Count == 1 || newState.StateName.Equals(IdleState))
                {
                    mCurrentState = newState.StateName;
                }
            }
            else
            {
                ManticoreEngine.Logger.LogError(string.Format("DSM: The State: {0} already exists in entity: {1}", 
                    stateInfo.StateName, mHost.EntityId));
            }
        }
        #endregion

        #region State Change
        public virtual void ChangeState(string newState)
        {
            // Forces a reset, so changing to the state that is already current restarts it.
            ChangeState(newState, true);
        }

        public virtual void ChangeState(string newState, bool forceReset)
        {
            // Null or empty names are ignored without logging. Unknown names log a warning and
            // leave the current state as it was.
            if (!string.IsNullOrEmpty(newState))
            {
                if (mStates.ContainsKey(newState))
                {
                    // With forceReset false, a change to the state already current is ignored and
                    // that state keeps its progress.
                    if (mCurrentState != newState || forceReset)
                    {
                        mCurrentState = newState;
                        mStates[mCurrentState].ResetState();
                    }
                }
                else
                {
                    ManticoreEngine.Logger.LogWarning(string.Format("DSM: Could not change to State: {0}; does not exist in entity: {1}",
                          newState, mHost.EntityId));
                }
            }
            
        }
        #endregion

        #region Get Values
      
        /// <summary>
        /// Returns null when there is no current state name or the name has no matching entry.
        /// </summary>
        public string GetCurrentStateAnimationName()
        {
            if (!string.IsNullOrEmpty(mCurrentState))
            {
                if (mStates.ContainsKey(mCurrentState))
                    return mStates[mCurrentState].StateInfo.AnimationName;
            }


            return null;
        }

        public string GetStateAnimationName(string stateName)
        {
            if (!string.IsNullOrEmpty(stateName))
            {
                if (mStates.ContainsKey(stateName))
                    return mStates[stateName].StateInfo.AnimationName;
            }

            return null;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Dictionary.ContainsKey throws ArgumentNullException for a null name, while the getters
        /// above check for null first.
        /// </summary>
        public bool HasState(string stateName)
        {
            return mStates.ContainsKey(stateName);
        }
        #endregion
    }
}
