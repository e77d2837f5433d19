using System;
using Microsoft.Xna.Framework;
using Ramen;
using Ramen.Objects;
using Ramen.Objects.System;
using Ramen.Objects.System.Tasks;

namespace Ramen.Objects
{
    /// <summary>
    /// Base class for any type of special move
    /// </summary>
    public abstract class SpecialMove
    {
        #region Abstract Methods

        /// <summary>
        /// Derived classed must evaluate the move and determine what needs to happen to initialize the move.
        /// Some classes will force the move while others will just initialize the move.
        /// </summary>
        public abstract void InitializeMove(TASK_TryCatchPlayerUseSpecialMove host, PlayerEntity ent);

        /// <summary>
        /// Derived class must implement the code that determines what gets done when the move is performed. 
        /// Returns a true if the move is complete, and false otherwise.
        /// </summary>
        public abstract bool PerformMove(GameTime gmTime, ActorEntity ent);

        #endregion

        #region Static Methods

        /// <summary>
        /// Case-insensitive match against the fixed list; a null moveName throws.
        /// </summary>
        public static bool IsSpecialMove(string moveName) {
            string[] moves = GetMoveNames();
            foreach (string move in moves) {
                if(moveName.ToUpper() == move.ToUpper())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A new array is built on every call.
        /// </summary>
        private static string[] GetMoveNames() {
            return new string[] { "Sleep", "Swarm", "Flute" };
        }

        #endregion

    }

}
