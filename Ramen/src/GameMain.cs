/*
 * Starts the game on top of the engine's static ManticoreEngine services and then drives it frame
 * by frame. Initialize creates the engine services in a fixed order: data manager, behaviour
 * template, entity and item libraries, sound, level table, entity manager, GOM, renderer and
 * camera. It then creates the game's own fonts, particle library, mode manager, teams, HUD, random
 * source and script commands. base.Initialize calls LoadContent, which puts the mode manager into
 * its first mode, and Initialize ends by starting a new session. Each Update clears the per-frame
 * display state and runs the current mode, Draw renders what that mode queued, and UnloadContent
 * stops the GOM's threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using CoreData2D;
using Manticore;
using Manticore.Graphics;
using Manticore.Level;

namespace Ramen
{
    /// <summary>
    /// Owns only the graphics device manager and the mode manager; the rest of the runtime state is
    /// held in the static ManticoreEngine and Globals members set up in Initialize.
    /// </summary>
    public class GameMain : Microsoft.Xna.Framework.Game
    {
        #region Data Members
        GraphicsDeviceManager mGDM;
        GameModeManager mModeManager;
        float mTotalTime;
        int mFPS;
        #endregion

        #region Constructor Region
        /// <summary>
        /// Allocates the XNA GDM, and sets the content root directory.
        /// </summary>
        public GameMain()
        {
            mFPS = 0;
            mTotalTime = 0;
            // The manager is created in the constructor so XNA can create the graphics device
            // before Initialize runs; the same instance is handed to the Renderer later.
            mGDM = new GraphicsDeviceManager(this);

            // Asset names passed to Content resolve under this folder, while the level table below
            // is loaded by an explicit path that starts with the same folder.
            Content.RootDirectory = "Content";

            // Create the gamer services component
            Components.Add(new GamerServicesComponent(this));
        }
        #endregion

        #region Old Game methods

        /// <summary>
        /// Initializes the main components of the Manticore Engine, as well as other
        /// added services.
        /// </summary>
        protected override void Initialize()
        {
            // Pins the game thread to hardware thread 1 using the Xbox 360 thread API, which fits
            // the XBOXDataManager created below.
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 1 });

            Window.Title = "Ramen Ninja";
            Globals.MainGame = this;
            
            // One start time serves both elapsed-time log messages, including the total startup
            // time logged at the end of Initialize.
            DateTime bootTime = DateTime.Now;
            
            //Log the engine header
            ManticoreEngine.Logger.LogMessage((string.Format("GS Init completed in {0} seconds\n", (DateTime.Now - bootTime).TotalSeconds)));
            ManticoreEngine.Logger.LogMessage(ManticoreEngine.GetEngineString());
            ManticoreEngine.Logger.LogMessage("Initializing Manticore Engine");
            // The engine shares the game's ContentManager, so engine loads use the same "Content"
            // root.
            ManticoreEngine.ContentManager = Content;

            //Instantiate data manager
            ManticoreEngine.Logger.LogMessage(": Initializing disk manager");
            ManticoreEngine.DataManager = new XBOXDataManager();

            //Apply setup values for our game
            ManticoreEngine.Logger.LogMessage(": Applying Engine Behavioral Template: TD");
            // The top-down behaviour template is applied before any library or manager below is
            // created.
            ManticoreEngine.ApplyEBT(ManticoreEngine.EngineBehaviorTemplate.TopDown);

            //Load necessary templates
            ManticoreEngine.Logger.LogMessage(": Loading ETL...");
            ManticoreEngine.ETL = EntityTemplateLibraryXML.Load(Globals.ETLFile);

            //Initialize all basic components
            ManticoreEngine.Logger.LogMessage(": Initializing Sound...");
            ManticoreEngine.Sound = new SoundManager();
            ManticoreEngine.ITL = ItemTemplateLibraryXML.Load(Globals.ITLFile);
            ManticoreEngine.Logger.LogMessage(": Loading LTBL...");
            ManticoreEngine.LevelTable = LevelTableXML.Load("Content/World/Main.ltbl");
            // A missing level table is only logged; startup carries on with a null LevelTable.
            if (ManticoreEngine.LevelTable == null)
            {
                ManticoreEngine.Logger.LogError("The LTBL could not be found at: Content\\World\\Main.ltbl");
            }

            ManticoreEngine.Logger.LogMessage(": Creating Entity Manager");
            ManticoreEngine.EntityManager = new EntityManager<Manticore.Objects.BaseEntity>();

            ManticoreEngine.Logger.LogMessage(": Creating GOM...");
            ManticoreEngine.GOM = new GOM();

            ManticoreEngine.Logger.LogMessage(": Initializing Graphics components...");
            // The sprite sheet cache starts empty and is keyed by name.
            ManticoreEngine.SpriteSheetCache = new Dictionary<string, SpriteSheet>();
            // The renderer is built at HD size with the device manager, but
            // Renderer.Initialize(true) runs only after the fonts and particle library are loaded.
            ManticoreEngine.Renderer = new Renderer(Globals.ScreenWidth_HD, Globals.ScreenHeight_HD, false, mGDM);
            ManticoreEngine.Camera = new Camera(new Rectangle(0, 0, Globals.ScreenWidth_HD, Globals.ScreenHeight_HD));
            // Moves the camera's focal centre by (0, 128) from the centre of the HD viewport.
            ManticoreEngine.Camera.AdjustFocalCenterOffset(0, 128);
            
            ManticoreEngine.Logger.LogMessage("Initializing Ramen Ninja Components");
            ManticoreEngine.Logger.LogMessage(": Loading Fonts...");
            Globals.FontManager = new FontManager();
            ManticoreEngine.Logger.LogMessage(": Loading PTL...");
            Globals.PTL = Objects.System.ParticleTemplateLibraryXML.Load(Globals.PTLFile);



            ManticoreEngine.Logger.LogMessage(": Setting up Graphics...");
            ManticoreEngine.Renderer.Initialize(true);

            ManticoreEngine.Logger.LogMessage(": Creating and Starting GMM...");
            mModeManager = new GameModeManager();
            // The mode manager is kept in this field for Update and LoadContent, and is also
            // published through Globals for other code.
            Globals.GameModeMgr = mModeManager;

            ManticoreEngine.Logger.LogMessage(": Setting up miscellaneous data...");

            // GOM.DeferredInit runs only after the renderer, camera and mode manager exist.
            ManticoreEngine.GOM.DeferredInit();
            Globals.PlayerTeam = Manticore.Objects.BaseEntity.Team.A;
            Globals.EnemyTeam = Manticore.Objects.BaseEntity.Team.B;
            Globals.SightTeam = Manticore.Objects.BaseEntity.Team.C;

            Globals.HUDManager = new HUDManager();
            // Seeding with the tick count gives a different random sequence on each boot.
            Globals.Rand = new Random(Environment.TickCount);

            // Script commands are registered before base.Initialize, so they are already available
            // when LoadContent selects the first mode.
            SetupExtendedScripts();

            ManticoreEngine.Logger.LogMessage(": Finishing boot...");
            
            // With a fixed time step, XNA calls Update at its TargetElapsedTime interval rather
            // than once per drawn frame.
            IsFixedTimeStep = true;


            // base.Initialize initialises the added components and calls LoadContent, which uses
            // mModeManager, so the mode manager must be created above this line.
            base.Initialize();

            ManticoreEngine.Logger.LogMessage("Startup complete");
            ManticoreEngine.Logger.LogMessage(string.Format("Completed in {0} seconds\n", (DateTime.Now - bootTime).TotalSeconds));
            // The new session starts after LoadContent has already switched to the boot mode.
            GameSession.Instance().InitializeNewSession();

        }

        /// <summary>
        /// Adds the game's own commands to the engine's script dispatcher, one new instance each; a
        /// new command needs one more AddCommand line here.
        /// </summary>
        private void SetupExtendedScripts()
        {
            ManticoreEngine.Logger.LogMessage(": Loading ManticoreScript Extensions...");
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_PlayCinematic());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_HideInGameHUD());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_ShowInGameHUD());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_ShowPassiveDialog());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_ShowDialog());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_ResetFade());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_BlackOut());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_FadeOut());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_FadeIn());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_MarkTime());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_GetElapsedTime());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_SetSightTarget());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_MakeSound());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_InvestigateSound());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_SetLevelPar());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_TryToCatchPlayerSpecialMove());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_TryExitLevel());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_AddRamenToPlayerScore());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_OnPatrol());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_GoToPatrol());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_SetEntityAlert());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_GetEntityAlert());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_ShowItemText());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_StunPlayer());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_GetRamenCount());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_GetPlayer());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_SetHearing());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_Emote());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_CreateEmitter());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_GiveHP());
            ManticoreEngine.ScriptDispatcher.AddCommand(new Ramen.Objects.System.Commands.FN_CanSeeEntity());
        }

        /// <summary>
        /// Runs from within base.Initialize; the GOM is cast to the game's GOM type to reach its
        /// VirtualSoundMapper.
        /// </summary>
        protected override void LoadContent()
        {
            (ManticoreEngine.GOM as GOM).VirtualSoundMapper.Initialize();

            // Selects the first mode by name, with no argument.
            mModeManager.ChangeGameMode("BootGraphicsMode", null);
        }
        protected override void UnloadContent()
        {
            // Stops the threads the GOM runs when the game unloads its content.
            ManticoreEngine.GOM.StopThreads();
        }
        #endregion

        #region Update / Draw

        /// <summary>
        /// The display list is emptied at the start of every update, so the current mode's Execute
        /// refills it and Draw renders only this frame's entries.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            ManticoreEngine.Renderer.DisplayList.ClearDisplayList();
            // The count is saved before the set is cleared, so ActorEntityCountLastFrame always
            // holds the previous frame's number of displayed actors.
            Globals.ActorEntityCountLastFrame = Globals.DisplayedActorEntitySet.Count;
            Globals.DisplayedActorEntitySet.Clear();       
            // base.Update runs the added components, such as gamer services, before the current
            // mode executes.
            base.Update(gameTime);
            mModeManager.CurrentMode.Execute(gameTime);


        }

        protected override void Draw(GameTime gameTime)
        {
            // The scene is rendered before base.Draw draws any drawable components.
            ManticoreEngine.Renderer.RenderScene();
            base.Draw(gameTime);
        }

        #endregion
    }
}
