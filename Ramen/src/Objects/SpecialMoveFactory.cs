using Ramen;
using Ramen.Objects;
using Ramen.Objects.System;
using Ramen.Objects.System.Tasks;
using SpecialMoves;

namespace Ramen.Objects
{
    /// <summary>
    /// Creates an instance of a special move based on move type sent to the factory
    /// </summary>
    public class SpecialMoveFactory
    {
        private SpecialMoveFactory(){}

        /// <summary>
        /// Returns a new factory on every call, not a shared instance.
        /// </summary>
        public static SpecialMoveFactory Instance() { return new SpecialMoveFactory(); }

        /// <summary>
        /// Matching is case-sensitive against the enum names; an unknown type returns null.
        /// </summary>
        public SpecialMove CreateMove(string type, PlayerEntity player)
        {
            if(type == SpecialMoveTypes.Flute.ToString()) {
                return SpecialMoves.Flute.Instance();
            } else if(type == SpecialMoveTypes.Sleep.ToString()) {
                return Sleep.Instance();

            } else if(type == SpecialMoveTypes.Swarm.ToString()) {
                return Swarm.Instance();

            }
            return null;
        }
    }
}
