/*
 * Special move that puts nearby zombies into alert. PerformMove asks the game object manager for
 * monsters near the acting monster and calls GoIntoAlert(false) on each whose name contains
 * Zombie. It always returns false, and InitializeMove keeps no state.
 */
using System.Collections.Generic;
using Manticore;
using Manticore.Objects;
using Ramen.Objects;
using Ramen.Objects.System.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
namespace SpecialMoves
{
    public class Swarm : SpecialMove
    {
        public const string ZombieSwarmName = "Zombie";
        #region Constructor
        private Swarm() : base()
        {
        }
        #endregion

        internal static Swarm Instance() { return new Swarm(); }

        public override void InitializeMove(TASK_TryCatchPlayerUseSpecialMove host, PlayerEntity ent)
        {
        }
        public override bool PerformMove(GameTime gmTime, ActorEntity ent)
        {
            List<BaseEntity> ents = ManticoreEngine.GOM.FindEntitiesByTypeNear(ent, global::Manticore.Level.EntityStubXML.SpawnType.Monster);
            for (int i = 0; i < ents.Count; i++)
            {
                // Contains is case-sensitive, so a monster whose name has zombie in lower case is
                // not matched.
                if (ents[i].Name.Contains(ZombieSwarmName))
                {
                    ActorEntity es = ents[i] as ActorEntity;
                    if (es != null)
                    {
                        es.GoIntoAlert(false);
                    }
                }
            }
            return false;
        }
    }
}
