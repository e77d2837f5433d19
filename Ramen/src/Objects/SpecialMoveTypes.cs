using Manticore.Objects;
using Microsoft.Xna.Framework;
using Manticore.Level;
using Manticore.Physics;
using Manticore;
using Manticore.Graphics;
using Ramen.Objects.System;
using Microsoft.Xna.Framework.Graphics;

namespace Ramen.Objects {
	/// <summary>
	/// Special movements the special move sentry prognosticator will consider --
	/// sleep, flute, or swarm.
	/// </summary>
	public enum SpecialMoveTypes : int
	{
		/// <summary>
		/// Values are implicit, running 0 to 2 in this order; reordering them changes any stored
		/// integers.
		/// </summary>
		Sleep,
		Swarm,
		Flute
	}
}
