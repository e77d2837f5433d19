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
                SpecialMoves.Flute flute = SpecialMoves.Flute.Instance();
                return flute;
            } else if(type == SpecialMoveTypes.Sleep.ToString()) {
                Sleep sleep = Sleep.Instance();
                return sleep;

            } else if(type == SpecialMoveTypes.Swarm.ToString()) {
                Swarm swarm = Swarm.Instance();
                return swarm;

            }
            return null;
        }
    }
}
