/*
 * Extends CollisionData with an attack's damage info. Clone copies the base fields through
 * base.Clone and wraps them, carrying AttackDmgInfo over by assignment.
 */
using Microsoft.Xna.Framework;
using Manticore.Objects;
using Manticore.Physics;

namespace Ramen.Objects
{
    public class CollisionDataEx : CollisionData
    {
        public DamageInfo AttackDmgInfo;

        public CollisionDataEx() : base()
        { }

        /// <summary>
        /// Reads baseData.SourceEntity.Handle, so the source entity must be set.
        /// </summary>
        public CollisionDataEx(CollisionData baseData) : base(baseData.SourceEntity.Handle)
        {
            UpdateExData(baseData);
        }

        public void UpdateExData(CollisionData baseData)
        {
            this.SourceEntity = baseData.SourceEntity;
            this.AttackResponse = baseData.AttackResponse.Clone();
        }

        public override CollisionData Clone()
        {
            return new CollisionDataEx(base.Clone()) { AttackDmgInfo = this.AttackDmgInfo };
        }
    }
}
