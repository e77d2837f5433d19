using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Manticore;
using Manticore.Graphics;
using Manticore.Objects;
using Manticore.Level;

using Ramen.Objects;
using Ramen.Objects.System;
using Ramen.Objects.System.Commands;
using Ramen.Objects.System.Level;
using System.Threading;

namespace Ramen.Modes
{
    /// <summary>
    /// This class is used to contain all of the core functionality for the Game's in-game mode.
    /// </summary>
    public class DevMode : GameMode
    {
        private bool mLastGameActiveState;

        /// <summary>
        /// This constructor is used to instantiate the testing mode.
        /// </summary>
        public DevMode()
            : base("DevMode")
        {
            // The game is assumed active at start, so the first inactive check pauses it and an
            // active one does nothing.
            mLastGameActiveState = true;
        }

        /// <summary>
        /// This method is used to perform one-time initialization of the game mode.
        /// </summary>
        /// <param name="args">A list of arguments being provided to the game mode.</param>
        public override void Initialize(Object[] args)
        {
            base.Initialize(args);

            //Controller events.
            Globals.CtrlMonitor.ControllerDisconnected += mCtrlMon_ControllerDisconnected;
            Globals.CtrlMonitor.ControllerReconnected += mCtrlMon_ControllerReconnected;

            // The player is added before the level loads, so the level can place them at the named
            // spawn point.
            ManticoreEngine.GOM.AddPlayer(GameSession.Instance().GetPrimarySession().Player);
            // args[0] is the level and args[1] the spawn name; both must be given.
            ManticoreEngine.GOM.ChangeLevel(args[0].ToString(), args[1].ToString(), BaseEntity.Direction.Down);

            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);

            
        }

        /// <summary>
        /// The mode changes only when focus changes, so a pause set elsewhere while focus stays the
        /// same is left as it is.
        /// </summary>
        private void ProcessIsGameActive()
        {
            if (Globals.MainGame.IsActive)
            {
                if (!mLastGameActiveState)
                {
                    Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Normal;
                    mLastGameActiveState = true;
                }
            }
            else
            {
                if (mLastGameActiveState)
                {
                    Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Paused_Partial;
                    mLastGameActiveState = false;
                }
            }
        }

        private void mCtrlMon_ControllerReconnected(object sender, List<PlayerIndex> changedPlayers)
        {
            // Play resumes only when at least one controller is connected.
            if (Globals.CtrlMonitor.ConnectedControllerCount > 0)
            {
                Globals.HUDManager.ControllerDisconnectedTextVisible = false;
                Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Normal;
            }
        }

        private void mCtrlMon_ControllerDisconnected(object sender, List<PlayerIndex> changedPlayers)
        {
            // Play pauses only when the last controller is gone, not when any one is unplugged.
            if (Globals.CtrlMonitor.ConnectedControllerCount == 0)
            {
                Globals.HUDManager.ControllerDisconnectedTextVisible = true;
                Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Paused_Partial;
            }
        }

        private bool StopAlertMusic()
        {
            ManticoreEngine.Sound.PlayMusicWithFade(ManticoreEngine.Sound.PreviousMusicPlayed, true, 0.001f);
            ManticoreEngine.GOM.RemoveAllFromAlwaysActiveList();
            return true;
        }

        private bool DetectIfAlertIsRequired()
        {
            List<ActorEntity> entities = ManticoreEngine.GOM.FindAllEntitiesByType<ActorEntity>();
            bool alertOrAggro = false;
            for (int i = 0; i < entities.Count; i++)
            {
                ActorEntity em = entities[i];
                // Any single actor in ALERT, FLUTE or SLEEP is enough to start the alert music.
                if (em.Script_CurrentState == "ALERT"
                    || em.Script_CurrentState == "FLUTE"
                    || em.Script_CurrentState == "SLEEP")
                {
                    alertOrAggro = true;
                    break;
                }
            }

            if (!alertOrAggro)
            {
                return false;
            }

            ManticoreEngine.Sound.PlayMusicWithFade("AlertGameTheme2", true, 0.005f);
            return true;
        }

        #region Game Mode Core
        /// <summary>
        /// This method is used to perform the execution core of the game mode.
        /// </summary>
        /// <param name="gameTime">A reference to the current game time.</param>
        public override void Execute(GameTime gameTime)
        {
            //Step Zero is to check if the game is active and do the appropriate actions if not.
            if (ManticoreEngine.GOM.UpdateParity % 16 == 0)
            {
                ProcessIsGameActive();
            }

            //Update controller monitor.
            Globals.CtrlMonitor.Update(gameTime);

            //Update the game session.
            GameSession.Instance().Update();

            //First step is to update the camera.
            if (mExecutionMode == ExecutionMode.Normal)
            {
                ManticoreEngine.Camera.Update(gameTime);

                //Second step: Update GOM.
                ManticoreEngine.GOM.Update(gameTime, ManticoreEngine.Camera.PartitionViewport);

                //Third step: Update particles.
                ParticlePoolManager.Instance().Update(gameTime);

                //Fourth step: Detect if alert level changed, then make adjustments.
                if (!DetectIfAlertIsRequired())
                    StopAlertMusic();
            }

            //Fifth step: If game isn't fully paused, update global script actor.
            if (mExecutionMode != ExecutionMode.Paused_Full)
            {
                ManticoreEngine.GlobalScriptProcessor.Update(gameTime);
                Globals.HUDManager.Update(gameTime);
            }


            //Sixth step: Update sound manager.
            ManticoreEngine.Sound.Update(gameTime);

            //Seventh step: If game isn't paused in any way, perform cleanup on GOM.
            if (mExecutionMode == ExecutionMode.Normal)
            {
                ManticoreEngine.EntityManager.CleanupEntities();
            }

            //Wait for GOM to complete completeley. Delayed from being done first in the loop
            //to ensure level load time is minimal (in ms delay) from this game mode.
            if (mExecutionMode == ExecutionMode.Normal)
            {
                // This blocks until the GOM worker threads finish the update started above, before
                // the frame ends.
                WaitHandle.WaitAll(GameObjectManager.ThreadHandles);
            }

            //Sort the state context so shadows can layer properly.
            ManticoreEngine.Renderer.DisplayList.SortLayerAscending(Manticore.Graphics.DisplayList.Layer.Main);
            // Advancing the parity counter drives the every-16-frames check above.
            ManticoreEngine.GOM.UpdateParity += 1;
        }

        /// <summary>
        /// This method is called to halt the game mode from execution.
        /// </summary>
        public override void Shutdown()
        {
            //Controller events.
            Globals.CtrlMonitor.ControllerDisconnected -= mCtrlMon_ControllerDisconnected;
            // Handlers are removed before the base shutdown so a later mode does not also get
            // controller events here.
            Globals.CtrlMonitor.ControllerReconnected -= mCtrlMon_ControllerReconnected;

            //Core shutdown logic.
            base.Shutdown();
        }

        #endregion
    }
}
