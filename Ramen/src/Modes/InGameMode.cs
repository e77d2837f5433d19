/*
 * Runs the in-game play loop as a game mode. Initialize subscribes to controller connection
 * events, adds the primary session's player, loads the level named by the first two arguments and
 * switches the HUD to play. Each Execute call first refreshes input and session state and syncs
 * the execution mode with window focus. It then updates whatever the current mode allows: world
 * simulation only in Normal, scripts and HUD unless fully paused, and sound, display-list sorting
 * and the parity counter on every frame. Shutdown removes the handlers that Initialize added.
 */
using System.Collections.Generic;

using Manticore;
using Manticore.Graphics;
using Manticore.Level;
using Manticore.Objects;
using System.Threading;
using Microsoft.Xna.Framework;
using Ramen.Objects;
using Microsoft.Xna.Framework.Input;
using Ramen.Objects.System;

namespace Ramen.Modes
{
	public class InGameMode : GameMode
	{
		/// <summary>
		/// Window focus seen on the previous frame, so that ProcessIsGameActive acts only when
		/// focus changes.
		/// </summary>
		private bool mLastGameActiveState;

		public InGameMode() : base("InGameMode")
		{

		}

		public override void Initialize(object[] args)
		{
			base.Initialize(args);

			mLastGameActiveState = Globals.MainGame.IsActive;

			// Both handlers stay subscribed until Shutdown removes them, so the two methods must
			// stay in step.
			Globals.CtrlMonitor.ControllerDisconnected +=
				new ControllerMonitor.ControllerConnectionChangedDelegate(mCtrlMon_ControllerDisconnected);
			Globals.CtrlMonitor.ControllerReconnected +=
				new ControllerMonitor.ControllerConnectionChangedDelegate(mCtrlMon_ControllerReconnected);

			ManticoreEngine.GOM.AddPlayer(GameSession.Instance().GetPrimarySession().Player);

			// args must hold at least two entries; both are converted to strings and the player
			// enters facing Up.
			ManticoreEngine.GOM.ChangeLevel(args[0].ToString(), args[1].ToString(), BaseEntity.Direction.Up);

			Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
		}

		private void ProcessIsGameActive()
		{
			// The mode is written only when focus changes, so a pause set elsewhere is not
			// overwritten on every frame while focus stays the same.
			if (Globals.MainGame.IsActive && !mLastGameActiveState)
			{
				Globals.GameModeMgr.CurrentMode.ExecMode = ExecutionMode.Normal;
				mLastGameActiveState = true;
			}
			else if (!Globals.MainGame.IsActive && mLastGameActiveState)
			{
				Globals.GameModeMgr.CurrentMode.ExecMode = ExecutionMode.Paused_Partial;
				mLastGameActiveState = false;
			}
		}

		void mCtrlMon_ControllerReconnected(object sender, List<PlayerIndex> changedPlayers)
		{
			// Play resumes once any controller is connected; with two pads, reconnecting either
			// one is enough.
			if (Globals.CtrlMonitor.ConnectedControllerCount > 0)
			{
				Globals.HUDManager.ControllerDisconnectedTextVisible = false;
				Globals.GameModeMgr.CurrentMode.ExecMode = ExecutionMode.Normal;
			}
		}
		void mCtrlMon_ControllerDisconnected(object sender, List<PlayerIndex> changedPlayers)
		{
			// Play pauses only when the last controller is gone; if one of two pads drops, the
			// count is 1 and play continues.
			if (Globals.CtrlMonitor.ConnectedControllerCount == 0)
			{
				Globals.HUDManager.ControllerDisconnectedTextVisible = true;
				Globals.GameModeMgr.CurrentMode.ExecMode = ExecutionMode.Paused_Partial;
			}
		}

		private bool GetWorldAlertState()
		{
			return ManticoreEngine.GlobalRunSpace.VariableExists("$g_IsInAlert") &&
				   ManticoreEngine.GlobalRunSpace["$g_IsInAlert"].IntegerValue == 1;
		}

		private bool StopAlertMusic()
		{
			// Fades back to the music that played before the alert theme, then empties the GOM
			// always-active list.
			ManticoreEngine.Sound.PlayMusicWithFade(ManticoreEngine.Sound.PreviousMusicPlayed, true, 0.001f);
			ManticoreEngine.GOM.RemoveAllFromAlwaysActiveList();
			return true;
		}

		private bool DetectIfAlertIsRequired()
		{
			var enemyEntities = ManticoreEngine.GOM.FindAllEntitiesByType<ActorEntity>();
			bool sawActorInAlert = false;
			for (int i = 0; i < enemyEntities.Count; i++)
			{
				var ae = enemyEntities[i];
				// Any actor in the ALERT, FLUTE or SLEEP script state counts, and the scan stops
				// at the first one found.
				if (ae.Script_CurrentState == "ALERT" ||
					ae.Script_CurrentState == "FLUTE" || ae.Script_CurrentState == "SLEEP")
				{
					sawActorInAlert = true;
					break;
				}
			}

			if (sawActorInAlert == false)
			{
				return false;
			}

			// Returns true only after starting the alert theme; false means no actor is in one of
			// those states.
			ManticoreEngine.Sound.PlayMusicWithFade("AlertGameTheme2", true, 0.005f);
			return true;
		}

		public override void Execute(GameTime gameTime)
		{
			// Input and session are refreshed before the focus check so that every mode, paused
			// ones included, sees current controller state.
			Globals.CtrlMonitor.Update(gameTime);
			GameSession.Instance().Update();
			this.ProcessIsGameActive();

			if (mExecutionMode == ExecutionMode.Normal)
			{
				// The alert scan runs only on frames whose parity is a multiple of 6, such as 0, 6
				// and 12; when it finds no alerted actor, the alert music is stopped.
				if (ManticoreEngine.GOM.UpdateParity % 6 == 0 &&
					!this.DetectIfAlertIsRequired())
				{
					// stop alert music if needed!
					this.StopAlertMusic();
				}

				ManticoreEngine.Camera.Update(gameTime);
				ManticoreEngine.GOM.Update(gameTime, ManticoreEngine.Camera.PartitionViewport);

				ParticlePoolManager.Instance().Update(gameTime);
			}

			// Scripts and HUD still update while Paused_Partial, which lets menus and scripted
			// text work when the world is frozen.
			if (this.mExecutionMode != ExecutionMode.Paused_Full)
			{
				ManticoreEngine.GlobalScriptProcessor.Update(gameTime);
				Globals.HUDManager.Update(gameTime);
			}

			ManticoreEngine.Sound.Update(gameTime);

			if (mExecutionMode == ExecutionMode.Normal)
			{
				ManticoreEngine.EntityManager.CleanupEntities();
			}

			if (mExecutionMode == ExecutionMode.Normal)
			{
				// Blocks until every GOM thread handle is signalled. This runs only in Normal, the
				// only mode in which GOM.Update was called this frame.
				WaitHandle.WaitAll(GameObjectManager.ThreadHandles);
			}

			// The sort runs in every mode, so paused frames still draw the Main layer in order.
			ManticoreEngine.Renderer.DisplayList.SortLayerAscending(DisplayList.Layer.Main);

			++ManticoreEngine.GOM.UpdateParity;
		}

		public override void Shutdown()
		{
			// Removing a new delegate instance works because C# delegate equality compares the
			// target and the method.
			Globals.CtrlMonitor.ControllerDisconnected -=
				new ControllerMonitor.ControllerConnectionChangedDelegate(mCtrlMon_ControllerDisconnected);
			Globals.CtrlMonitor.ControllerReconnected -=
				new ControllerMonitor.ControllerConnectionChangedDelegate(mCtrlMon_ControllerReconnected);

			base.Shutdown();
		}

	}
}
