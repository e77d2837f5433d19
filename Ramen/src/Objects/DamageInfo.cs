using Manticore;
using Manticore.Level;
using Manticore.Objects;
using Ramen.Objects.System;

namespace Ramen.Objects {
	/// <summary>
	/// Purpose of this struct: storing player damage.. should not be considered
	/// a complete solution to what happens when "the player gets hit" because
	/// the player might die, be knocked back, be boosted in power (powed up), and
	/// so on.
	/// </summary>
	public struct DamageInfo
	{
		/// <summary>
		/// Each field is a separate damage type given to DamageSolver; ApplyDamage subtracts the
		/// single resolved total from HP.
		/// </summary>
		public int PhysicalDmg;
		public int FireDmg;
		public int FrostDmg;
		public int ShadowDmg;
		public int ZombieDmg;
		public int SkeletonDmg;
		public int GhostDmg;
		public int PumpkinDmg;
	}
}
