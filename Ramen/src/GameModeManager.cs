/*
 * Keeps the single active game mode and swaps it by name. ChangeGameMode shuts the current mode
 * down, builds a new mode object for one of six fixed names, and then passes the caller's
 * arguments to its Initialize. The constant strings are the only names the switch accepts, so
 * callers should pass these constants. CurrentMode hands out the live mode so other code can read
 * or change its state, and it stays null until the first successful change.
 */
using CoreData2D;
using Manticore;

namespace Ramen
{
    /// <summary>
    /// This class manages the operational state mode of the game.
    /// </summary>
    public class GameModeManager
    {
        public const string InGameMode = "InGameMode";
        public const string TitleScreenMode = "TitleScreenMode";
        public const string CinematicMode = "CinematicMode";
        public const string CreditsMode = "CreditsMode";
        public const string BootGraphicsMode = "BootGraphicsMode";
        public const string DevMode = "DevMode";

        /// <summary>
        /// Null until ChangeGameMode first succeeds; from then on it holds the most recently built
        /// mode, even after that mode has been shut down.
        /// </summary>
        private GameMode mCurrentGameMode = null;
        
        #region Construction

        /// <summary>
        /// This constructor is used to create an instance of a game mode manager.
        /// </summary>
        public GameModeManager()
        {
            mCurrentGameMode = null;
        }

        #endregion

        #region Game Mode Mangement

        /// <summary>
        /// Does nothing while no mode exists yet. It leaves the field pointing at the shut-down
        /// mode, and ChangeGameMode then overwrites it.
        /// </summary>
        private void ShutdownCurrentMode()
        {
            if (mCurrentGameMode != null)
            {
                ManticoreEngine.Logger.LogMessage("Shutting down current game mode...");
                mCurrentGameMode.Shutdown();
            }
        }

        public void ChangeGameMode(string gameModeName, params object[] args)
        {
            ManticoreEngine.Logger.LogMessage("Changing game mode to " + gameModeName);
            ShutdownCurrentMode();

            //Make sure we select a correct game mode.
            switch (gameModeName)
            {
                case InGameMode:
                    mCurrentGameMode = new Ramen.Modes.InGameMode();
                    break;
                case TitleScreenMode:
                    mCurrentGameMode = new Ramen.Modes.TitleScreenMode();
                    break;
                case CinematicMode:
                    mCurrentGameMode = new Ramen.Modes.CinematicMode();
                    break;
                case CreditsMode:
                    mCurrentGameMode = new Ramen.Modes.CreditsMode();
                    break;
                case BootGraphicsMode:
                    mCurrentGameMode = new Ramen.Modes.BootGraphicsMode();
                    break;
                case DevMode:
                    mCurrentGameMode = new Ramen.Modes.DevMode();
                    break;
                default:
                    // The old mode has already been shut down at this point, so after this
                    // exception CurrentMode still returns that shut-down mode.
                    throw new NPException("Unknown Game Mode: " + gameModeName);
            }

            ManticoreEngine.Logger.LogMessage("Initializing new game mode...");

            //Initialize the new mode.
            mCurrentGameMode.Initialize(args);
        }

        #endregion

        #region Property Accessors

        /// <summary>
        /// This property returns the reference to the current game mode.
        /// </summary>
        public GameMode CurrentMode
        {
            get { return mCurrentGameMode; }
        }
        
        #endregion
    }
}
