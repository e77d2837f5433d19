// STAND-IN for Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in and marketplace), which
// MonoGame does not have. Only the members the game calls. Nobody is signed in, the Guide is never
// on screen, and the game stays a trial: only a test's own call may set it otherwise.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Ramen.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The system Guide: never visible here; the trial stays in force.</summary>
    public static class Guide
    {
        public static bool IsVisible { get { return false; } }

        /// <summary>True: no marketplace answers here, so the game is unpaid. Set by tests only.</summary>
        public static bool IsTrialMode { get; internal set; } = true;
    }

    public enum GamerPresenceMode { None, Adventure }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public class SignedInGamer : Gamer
    {
        public GamerPresence Presence { get; } = new GamerPresence();
    }

    public abstract class Gamer
    {
        /// <summary>No sign-in service here: nobody is signed in.</summary>
        public static IEnumerable<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>();
    }

    /// <summary>The component that pumps the gamer services; there is nothing to pump here.</summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
