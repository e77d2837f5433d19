using System;
using System.Collections.Generic;

using System.IO;
using Microsoft.Xna.Framework;
using Ramen.Objects.System;
using Manticore;
using Manticore.Objects;

using Ramen.Objects.System.Level;

namespace Ramen
{
    /// <summary>
    /// This class is used to contain all of the globals for the game.
    /// </summary>
    public static class Globals
    {
        #region Constants
        /// <summary>
        /// The variable indicating the name of the game.
        /// </summary>
        public const string GameName = "Ramen Ninja";

        /// <summary>
        /// The preferred screen width for HD-resolutions.
        /// </summary>
        public const int ScreenWidth_HD = 1280;

        /// <summary>
        /// The preferred screen height for HD-resolutions.
        /// </summary>
        public const int ScreenHeight_HD = 720;

        /// <summary>
        /// The preferred screen width for SD-resolutions.
        /// </summary>
        public const int ScreenWidth_SD = 800;

        /// <summary>
        /// The preferred screen height for SD-resolutions.
        /// </summary>
        public const int ScreenHeight_SD = 600;

        /// <summary>
        /// Template library files.
        /// </summary>
        public static readonly string ETLFile = Path.Combine("Content/", "Entities.etl");
        /// <summary>
        /// Paths are relative to the content folder.
        /// </summary>
        public static readonly string ITLFile = Path.Combine("Content/", "Items.itl");
        public static readonly string PTLFile = Path.Combine("Content/", "Particles.ptl");

        /// <summary>
        /// This is the number of levels which can be played in trial mode.
        /// </summary>
        public const int TrialModeLevelCount = 4;

        #endregion
        #region Globals

        /// <summary>
        /// Reference to the main manticore-game.
        /// </summary>
        public static Microsoft.Xna.Framework.Game MainGame;

        /// <summary>
        /// Reference to the particle template-library.
        /// </summary>
        public static ParticleTemplateLibraryXML PTL;

        /// <summary>
        /// Reference to the center font manager.
        /// </summary>
        public static FontManager FontManager;

        /// <summary>
        /// Reference to the center HUD manager.
        /// </summary>
        public static HUDManager HUDManager;

        /// <summary>
        /// The reference to the Game Mode manager.
        /// </summary>
        public static GameModeManager GameModeMgr;

        /// <summary>
        /// The central plug for controller monitoring.
        /// </summary>
        public static ControllerMonitor CtrlMonitor;

        /// <summary>
        /// A single instance of a random class.
        /// </summary>
        public static Random Rand;

        /// <summary>
        /// Reference to the player team.
        /// </summary>
        public static BaseEntity.Team PlayerTeam;

        /// <summary>
        /// Reference to the "enemy" team.
        /// </summary>
        public static BaseEntity.Team EnemyTeam;

        /// <summary>
        /// Reference to the "sight" team.
        /// </summary>
        public static BaseEntity.Team SightTeam;

        /// <summary>
        /// Global setting marking the last level loaded.
        /// </summary>
        public static int LastLevelLoaded = 1;

        /// <summary>
        /// Global setting marking the last world loaded.
        /// </summary>
        public static string LastWorldLoaded = String.Empty;

        /// <summary>
        /// Marks in global space the score to beat for the current level being played.
        /// </summary>
        public static Score CurrentLevelPar = new Score();

        /// <summary>
        /// The level file and spawn name given on the command line. When set, Start on the title
        /// screen plays that level in DevMode instead of showing the menu.
        /// </summary>
        public static string[] DevModeArgs = null;

        /// <summary>
        /// Tracks the actor entity count for the prior frame.
        /// </summary>
        public static int ActorEntityCountLastFrame = 0;

        /// <summary>
        /// Helps issue/track status codes for the current frame. This is rebuilt at beginning of each frame.
        /// </summary>
        public static Dictionary<string, int> DisplayedActorEntitySet = new Dictionary<string, int>();


        #endregion


    }
}
