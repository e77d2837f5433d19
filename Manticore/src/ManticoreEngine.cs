using System.Collections.Generic;
using Manticore.Graphics;
using Microsoft.Xna.Framework;
using CoreData2D;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Objects.System;
using Microsoft.Xna.Framework.Content;

namespace Manticore
{
    /// <summary>
    /// Manticore Engine is a global Singleton accessible by all scripted objects as well as the core game. It provides access to
    /// global singletons that manage entities, sprites, renderers, levels, resources, scripts, and more. I can be thought of as 
    /// on object containing a list of global singletons that you can use in your game. Everything that is a manager is part of the
    /// engine.
    /// </summary>
    public static class ManticoreEngine
    {
        public enum EngineBehaviorTemplate
        {
            None,
            Platformer,
            TopDown
        };

        /// <summary>
        /// The mode starts as None until ApplyEBT is called.
        /// </summary>
        private static EngineBehaviorTemplate CurrentEBT = EngineBehaviorTemplate.None;
        
        public static EngineBehaviorTemplate CurrentEngineMode
        {
            get { return CurrentEBT; }
        }

        /// <summary>
        /// Applying an EBT sets the indicator, NOTHING CHANGES INSIDE THE ENGINE. This is a readonly property that game code can
        /// query to check mode.
        /// </summary>
        public static void ApplyEBT(EngineBehaviorTemplate ebt)
        {
            // Only the flag is stored here; the engine reads nothing from it.
            CurrentEBT = ebt;
        }

        /// <summary>
        /// These paths are relative and use backslashes, so they resolve against the working
        /// directory.
        /// </summary>
        public const string DataFolder = @"Content/";
        public const string WorldFolder = @"Content/World/";
        public const string EntitiesFolder = @"Content/";
        public const string GraphicsFolder = @"Graphics/";
        public const string SurfacesFolder = @"Graphics/Surfaces/";
        public const string CBGFolder = @"Content/World/";
        public const string LevelTableFile = @"Content/World/Main.ltbl";

        public const string EngineVersionMajor = "1";
        public const string EngineVersionMinor = "1";
        public const string EngineVersionRevision = "0000";
        public const string EngineCodeName = "MANTICORE";

        public static string GetEngineString()
        {
            return string.Format("{0} - {1}.{2}.{3}", EngineCodeName, EngineVersionMajor, EngineVersionMinor, EngineVersionRevision);
        }

        #region Singletons
        public static Logger Logger;
        public static ScriptCommandDispatcher ScriptDispatcher;
        public static MultiScriptProcessor GlobalScriptProcessor;
        public static ScriptRunspace GlobalRunSpace;
        public static EntityManager<BaseEntity> EntityManager;
        public static DataManager DataManager;
        public static GameObjectManager GOM;
        public static Dictionary<string, SpriteSheet> SpriteSheetCache;
        public static Camera Camera;
        public static Renderer Renderer;
        public static SoundManager Sound;
        public static EntityTemplateLibraryXML ETL;
        public static ItemTemplateLibraryXML ITL;
        public static ContentManager ContentManager;
        public static LevelTableXML LevelTable;
        #endregion
        
        /// <summary>
        /// Only these four managers are created here. The others stay null until game code assigns
        /// them, so commands such as Spawn depend on ETL and GOM being set first.
        /// </summary>
        static ManticoreEngine()
        {
            Logger = new Logger();
            // The dispatcher is built after Logger, so it can log while registering its commands.
            ScriptDispatcher = new ScriptCommandDispatcher(); //inside of the constructor, this class registers it's commands
            GlobalScriptProcessor = new MultiScriptProcessor();
            GlobalRunSpace = new ScriptRunspace();
        }
    }
}
