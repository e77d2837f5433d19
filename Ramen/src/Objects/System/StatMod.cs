using System.Xml.Serialization;
using Manticore.Level;
using Ramen.Objects.System;

namespace Ramen.Objects.System {
	/// <summary>
	/// Stat offsets applied by a modifier; ModID identifies the modifier instance so that the same
	/// source is applied only once.
	/// </summary>
	public struct StatMod {
		
		/// <summary>
		/// ID of modification instance.  Allows duplicate modification by the same source 
		/// _only once_ if desired.
		/// </summary>
		public int ModID;
		
		public int HPMod;
		public int MPMod;
		public int AtkMod;
		public int DefMod;
		public int ParryMod;
		public int CritMod;
		public int FireDmgMod;
		public int FrostDmgMod;
		public int ShadowDmgMod;
		public int ZombieDmgMod;
		public int SkeletonDmgMod;
		public int GhostDmgMod;
		public int PumpkinDmgMod;
		public int FireDefMod;
		public int FrostDefMod;
		public int ShadowDefMod;
	}	
}
