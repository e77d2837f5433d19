/*
 * Provides a base game mode: a name plus an execution state that starts at Normal, with empty
 * virtual Initialize, Execute and Shutdown hooks that derived modes override.
 */
using Microsoft.Xna.Framework;


using Manticore;

namespace Ramen
{
    /// <summary>
    /// Base class from which Ramen GameModes are derived.
    /// </summary>
    public class GameMode
    {
        /// <summary>
        /// States a mode can be in; only Normal is ever assigned here, and the others are set from
        /// outside through ExecMode.
        /// </summary>
        public enum ExecutionMode
        {
            Normal,
            Paused_Partial,
            Paused_Full
        }

        protected string            mModeName;
        protected ExecutionMode     mExecutionMode;

        public GameMode(string modeName)
        {
            mModeName       = modeName;
            mExecutionMode  = ExecutionMode.Normal;
        }

        /// <summary>
        /// Receives an untyped argument array; its meaning is left to each derived mode.
        /// </summary>
        public virtual void Initialize(object[] args) { }

        public virtual void Execute(GameTime gameTime) { }

        public virtual void Shutdown() { }

        #region Accessors

        public ExecutionMode ExecMode
        {
            set { mExecutionMode = value; }
            get { return mExecutionMode; }
        }

        #endregion
    }
}
