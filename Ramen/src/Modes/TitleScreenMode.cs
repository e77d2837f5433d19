/*
 * Runs the title screen as a frame-driven state machine. Initialize builds the sprites and text,
 * subscribes to the shared controller monitor, and picks a starting state, which can come from
 * args. Each Execute call runs the handler for mMode and then updates every visual. It feeds the
 * primary pad to any world list, world screen or options element that exists, and queues the
 * drawables. The Go* methods change mMode and start the icon fades. Shutdown must detach the
 * monitor handlers that Initialize attached. A 150 ms back-button cooldown and a 175 ms stick
 * cooldown keep one press from firing twice across screens.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Manticore;
using Manticore.Objects;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;

using Ramen.Objects;
using Ramen.Objects.System.UI;

namespace Ramen.Modes
{
	public class TitleScreenMode : GameMode
	{
		/// <summary>
		/// Sound cue name passed to the sound manager each time the left or right selection moves.
		/// </summary>
		private const string	Sound_SelectionChange	= "SelectionChange2"	;
		private const string TrialModeText              = "Currently in trial mode. The full game includes 20 challenging levels!";
                               						
        /// <summary>
        /// The same text object shows the start prompt or the connect prompt, depending on how many
        /// controllers are connected.
        /// </summary>
        private const string CtrlrText_PressStart       = "Press Start"         ;
        private const string CtrlrText_ConnectCtrlr     = "Please connect a controller";
		/// <summary>
		/// Shared Y for the five menu icons. The X values below step by 110 px, from 160 to 600.
		/// </summary>
		private const int	MenuAlignmentY			    = 615					;
		private const int	MenuAlignmentX1			    = 160					;
		private const int	MenuAlignmentX2			    = 270					;
		private const int	MenuAlignmentX3			    = 380					;
		private const int	MenuAlignmentX4			    = 490					;
		private const int	MenuAlignmentX5			    = 600					;
		/// <summary>
		/// Scale of an unselected icon and the floor that shrinking clamps to. Selected icons grow
		/// to 1.0.
		/// </summary>
		private const float DeselectedScaleLowerBound   = 0.45f					;
		/// <summary>
		/// Scale change per millisecond. Going from 0.45 to 1.0 takes 0.55 / 0.005 = 110 ms.
		/// </summary>
		private const float	IconScalingRate			    = 0.005f				;
		/// <summary>
		/// Milliseconds before the stick or d-pad can move the selection again.
		/// </summary>
		private const int	InputCooldown			    = 175					;
		/// <summary>
		/// Milliseconds between visibility toggles of the start prompt, so one full on/off blink
		/// takes 900 ms.
		/// </summary>
		private const int	PressStartBlinkDelay	    = 450					;
		/// <summary>
		/// Pixels per millisecond that the background moves left. At 0.03, it takes 21000 ms to
		/// reach the -630 trigger from X = 0.
		/// </summary>
		private const float	BGCrawlSpeed			    = 0.03f					;
		/// <summary>
		/// X at or below which the current background starts fading out and is then replaced.
		/// </summary>
		private const float	BGChangeTriggerPosition	    = -630f					;
		private const int	BGMaxSuffix			        = 1                     ;
		/// <summary>
		/// Minimum time in ms since the last cooldown reset before a back request or the tutorial
		/// jump is honoured.
		/// </summary>
		private const int	BackButtonCoolDownTimeInMS	= 150                   ;

		/// <summary>
		/// Scrolling background. UpdateScrollingBG replaces it with a fresh instance once the old
		/// one has faded to 0.
		/// </summary>
		private SimpleSpriteEntity		mRandomBG			            = null	;

		private SimpleSpriteEntity		mTitleScreenBGOverlay			= null	;
		private SimpleSpriteEntity		mCompanyGraphic 				= null	;
		private SimpleSpriteEntity 		mGameNameGraphic				= null	;
		private SimpleSpriteEntity		mStripGraphic					= null	;
		private SimpleSpriteEntity		mMenu_PlayGame					= null	;
		private SimpleSpriteEntity		mMenu_Tutorial					= null	;
		private SimpleSpriteEntity		mMenu_Options					= null	;
		private SimpleSpriteEntity		mMenu_Credits					= null	;
		private SimpleSpriteEntity		mMenu_Exit						= null	;
		/// <summary>
		/// Shows either the start prompt or the connect prompt. It is cleared when the world screen
		/// opens.
		/// </summary>
		private TextObject				mControllerInfoDisplay			= null	;
		private TextObject              mTrialModeText                  = null  ;

		/// <summary>
		/// Current state. Execute dispatches on it every frame, and the draw step hides the title
		/// graphic outside the start and menu states.
		/// </summary>
		private TitleScreenState		mMode							= TitleScreenState.WaitForStart;
		/// <summary>
		/// Remaining stick cooldown in ms. Zero means the next input is accepted.
		/// </summary>
		private int						mInputCooldown					= 0		;
		/// <summary>
		/// Milliseconds left before the start prompt toggles again.
		/// </summary>
		private int						mBlinkCounter					= 0		;
		/// <summary>
		/// Snapshot of connected pads that WaitForStart polls for Start. It is refreshed on init
		/// and on reconnect.
		/// </summary>
		private PlayerIndex[]			mConnectedControllers			= null	;
		/// <summary>
		/// Highlighted item, moved by SelectLeft and SelectRight. It wraps between PlayGame and
		/// Exit.
		/// </summary>
		private MenuItem				mSelectedMenuItem				= MenuItem.None		;
		/// <summary>
		/// Item confirmed with A. DoSelectionChoosen acts on it after the icons fade.
		/// </summary>
		private MenuItem				mChoosenMenuItem				= MenuItem.None		;
		/// <summary>
		/// Time accumulated since the last reset. It is shared by the options, tutorial, world and
		/// level states for the back cooldown.
		/// </summary>
		private TimeSpan				mCoolDownTimeElapsed			= TimeSpan.Zero;
        private Boolean                 mIsTrialMode                    = false ;

		/// <summary>
		/// Scale animation state for one icon. ProcessScaling moves Growing to Selected and
		/// Shrinking to Unselected.
		/// </summary>
		private enum IconState
		{
			Unselected = 0,
			Selected = 1,
			Shrinking = 2 ,
			Growing = 3 ,
		}
		
		/// <summary>
		/// Menu items in left-to-right order. None exists only as the entry point before the first
		/// SelectRight.
		/// </summary>
		private enum MenuItem
		{
			None = 0,
			PlayGame = 1,
			Tutorial = 2,
			Options = 3,
			Credits = 4,
			Exit = 5,
		}
		
		/// <summary>
		/// The icon currently growing or grown. It is paired with mSelectedIconState and animated
		/// by ProcessScaling.
		/// </summary>
		private SimpleSpriteEntity	mSelectedIcon_Ref		= null				;
		/// <summary>
		/// The icon that just lost focus and is shrinking. It is null right after entering the
		/// menu.
		/// </summary>
		private SimpleSpriteEntity	mDeselectingIcon_Ref	= null				;
		private IconState			mSelectedIconState		= IconState.Unselected;
		private IconState			mDeselectingIconState	= IconState.Unselected;
		/// <summary>
		/// Lazily created by DoWaitForWorldSelection. It is nulled to close it, and Execute only
		/// updates it while it is non-null.
		/// </summary>
		private UIWorldList			mWorldListElement		= null				;
		private UIWorldScreen		mWorldScreenElement 	= null				;
		private UIOptionsScreen		mOptionsScreenElement	= null				;

		/// <summary>
		/// Public because other modes pass one of these as args[0] to Initialize to resume on a
		/// given screen.
		/// </summary>
		public enum TitleScreenState
		{
			WaitForStart = 0,
			WaitForMenuInput = 1,
			SelectionChoosen = 2,
			WaitForWorld = 3,
			WaitForLevel = 4,
			WaitForTutorial = 5,
			WaitForOptions = 6,
		}

		public TitleScreenMode()
			: base("TitleScreen")
		{
		}

		/// <summary>
		/// Sets up every visual before picking a state, because the Go* methods and the monitor
		/// handlers touch the menu sprites and text objects.
		/// </summary>
		public override void Initialize(object [] args)
		{
			base.Initialize(args);

			// The monitor lives in Globals and is reused across entries to this mode. It is only
			// created the first time.
			if (Globals.CtrlMonitor == null)
			{
				Globals.CtrlMonitor = new ControllerMonitor();
			}

			// These handlers are removed in Shutdown. Without that, the shared monitor would keep
			// calling into this instance.
			Globals.CtrlMonitor.ControllerDisconnected += mCtrlMon_ControllerDisconnected;
			Globals.CtrlMonitor.ControllerReconnected += mCtrlMon_ControllerReconnected;
			
			mTitleScreenBGOverlay = new SimpleSpriteEntity("Title_Overlay");
			mTitleScreenBGOverlay.Position = Vector2.Zero;
			mTitleScreenBGOverlay.Sprite.PlayAnimation("Title_Overlay");

			mCompanyGraphic = new SimpleSpriteEntity("Title_Text");
			mCompanyGraphic.Sprite.PlayAnimation("Title_Txt_QUABEVIK");
			// Bottom-left placement: 128 px from the left edge, with the bottom of the cell 32 px
			// above the screen bottom.
			mCompanyGraphic.Position = new Vector2(128f, (ManticoreEngine.Renderer.ScreenSize.Y-(mCompanyGraphic.Sprite.AnimationControl.CurrentCell.Height+32f)) );

			mGameNameGraphic = new SimpleSpriteEntity("Title_Text");
			mGameNameGraphic.Sprite.PlayAnimation("Title_Txt_RamenNinja");
			// Anchored to the bottom-right corner by subtracting the current cell size from the
			// screen size.
			mGameNameGraphic.Position = new Vector2(ManticoreEngine.Renderer.ScreenSize.X-mGameNameGraphic.Sprite.AnimationControl.CurrentCell.Width, ManticoreEngine.Renderer.ScreenSize.Y-mGameNameGraphic.Sprite.AnimationControl.CurrentCell.Height);

			// Centred on the screen. It is drawn only from DoWaitForLevelSelection while in trial
			// mode.
			mTrialModeText = TextFactory.Instance().CreateUIHeaderText(TrialModeText, ScreenInfo.GetPercentageOfScreen(0.5f,0.5f), Color.White);
			mTrialModeText.EnableBorder = true;
			mTrialModeText.BorderColor = Color.Black;
			mTrialModeText.OriginPreset = TextObject.OriginMode.Center;

			mStripGraphic = PickStripGraphic();

			mRandomBG = PickBGGraphic();

			// Menu Object 
			mMenu_PlayGame = new SimpleSpriteEntity("Title_Menu_Icons");
			// All five icons start fully transparent at the deselected scale. They become visible
			// only when GoToWaitForMenuInput fades them in.
			mMenu_PlayGame.Sprite.PlayAnimation("Title_Menu_Stomp");
			mMenu_PlayGame.Sprite.Alpha = 0.0f;
			mMenu_PlayGame.UseCustomSpriteSize = true;
			mMenu_PlayGame.OverrideSpriteScale = DeselectedScaleLowerBound;
			mMenu_PlayGame.Position = new Vector2(MenuAlignmentX1,MenuAlignmentY);
			
			mMenu_Tutorial = new SimpleSpriteEntity("Title_Menu_Icons");
			mMenu_Tutorial.Sprite.PlayAnimation("Title_Menu_Sneak");
			mMenu_Tutorial.Sprite.Alpha = 0.0f;
			mMenu_Tutorial.UseCustomSpriteSize = true;
			mMenu_Tutorial.OverrideSpriteScale = DeselectedScaleLowerBound;
			mMenu_Tutorial.Position = new Vector2(MenuAlignmentX2,MenuAlignmentY);
			
			mMenu_Options = new SimpleSpriteEntity("Title_Menu_Icons");
			mMenu_Options.Sprite.PlayAnimation("Title_Menu_Idle");
			mMenu_Options.Sprite.Alpha = 0.0f;
			mMenu_Options.UseCustomSpriteSize = true;
			mMenu_Options.OverrideSpriteScale = DeselectedScaleLowerBound;
			mMenu_Options.Position = new Vector2(MenuAlignmentX3,MenuAlignmentY);
			
			mMenu_Credits = new SimpleSpriteEntity("Title_Menu_Icons");
			mMenu_Credits.Sprite.PlayAnimation("Title_Menu_Run");
			mMenu_Credits.Sprite.Alpha = 0.0f;
			mMenu_Credits.UseCustomSpriteSize = true;
			mMenu_Credits.OverrideSpriteScale = DeselectedScaleLowerBound;
			mMenu_Credits.Position = new Vector2(MenuAlignmentX4,MenuAlignmentY);
			
			mMenu_Exit = new SimpleSpriteEntity("Title_Menu_Icons");
			mMenu_Exit.Sprite.PlayAnimation("Title_Menu_Stomp2");
			mMenu_Exit.Sprite.Alpha = 0.0f;
			mMenu_Exit.UseCustomSpriteSize = true;
			mMenu_Exit.OverrideSpriteScale = DeselectedScaleLowerBound;
			mMenu_Exit.Position = new Vector2(MenuAlignmentX5,MenuAlignmentY);
			
			// instantiate text.
			Globals.CtrlMonitor.AddAllControllers();
			// Read after AddAllControllers so the count below reflects the pads registered just
			// now.
			mConnectedControllers = Globals.CtrlMonitor.ConnectedControllers;
			
			mControllerInfoDisplay = new TextObject("txtConnectController","Moire16");
			mControllerInfoDisplay.OriginPreset = TextObject.OriginMode.Center;
			mControllerInfoDisplay.Position = new Vector2(640,500);
			// An empty array means no pad, so the connect prompt is shown instead of the start
			// prompt.
			if(mConnectedControllers.Length > 0)
				mControllerInfoDisplay.Text = CtrlrText_PressStart;
			else
				mControllerInfoDisplay.Text = CtrlrText_ConnectCtrlr;
			mControllerInfoDisplay.TextColor = Color.White;
			mControllerInfoDisplay.EnableBorder = true;
			mControllerInfoDisplay.EnableDropShadow = true;
			mControllerInfoDisplay.DropShadowColor = Color.Black * 0.5f;
			mControllerInfoDisplay.DropShadowOffset = new Vector2(0,5);

			// initalize variables.
			mInputCooldown = 0;
			// Overwritten by GoToWaitForMenuInput, which resets to None and then steps right.
			mSelectedMenuItem = MenuItem.PlayGame;
			mChoosenMenuItem = MenuItem.None;

            // Cached so DoWaitForLevelSelection can notice when the trial state changes while that
            // screen is open.
            mIsTrialMode = Guide.IsTrialMode;

			// position camera.
			ManticoreEngine.Camera.SetPosition(0,0);

			// start playing music for start screen.
			ManticoreEngine.Sound.PlaySound("StartScreenMusic",0.0f,true,SoundManager.PlayChannels.Background,SoundManager.PlayType.None);
            
			// args[0] must be a TitleScreenState. For WaitForLevel, args[1] is expected to be a
			// WorldInfo, and anything else falls back to the world list.
			if (args != null && args.Length > 0)
			{
				TitleScreenState s = (TitleScreenState)args[0];

				switch (s)
				{
					case TitleScreenState.WaitForStart:
						GoToWaitForStart();
						break;

					case TitleScreenState.WaitForMenuInput:
						GoToWaitForMenuInput();
						break;

					case TitleScreenState.WaitForLevel:
						{
							// The as-cast yields null for a missing-type value, which routes to
							// the world list instead of failing.
							WorldInfo wi = args[1] as WorldInfo;

							if (wi != null)
							{
								GameSession.Instance().GetPrimarySession().SelectedWorldInfo = wi;
								mMode = TitleScreenState.WaitForLevel;
							}
							else
							{
								mMode = TitleScreenState.WaitForWorld;
							}
						}
						break;

					default:
						// Other states are entered directly without a Go* call, so the menu icons
						// keep the alpha 0 they were built with.
						mMode = s;
						break;
				}
			}
			else
			{
				GoToWaitForStart();
			}
		}

		/// <summary>
		/// Builds the foreground strip along the bottom edge. The random value chooses the
		/// animation name, and any value other than 0 or 1 keeps the Pagoda default.
		/// </summary>
		private SimpleSpriteEntity PickStripGraphic()
		{
			int _Set = Globals.Rand.Next(1);
			SimpleSpriteEntity s = new SimpleSpriteEntity("Title_Strip_Set_A");

			string name = "Title_Strip_Pagoda";

			switch (_Set)
			{
				case 0: name = "Title_Strip_Pagoda"; break;
				case 1: name = "Title_Strip_Tsunami"; break;
			}

			s.Sprite.PlayAnimation(name);
			// Bottom-aligned: Y is the screen height minus the cell height.
			s.Position = new Vector2(0, ManticoreEngine.Renderer.ScreenSize.Y - s.Sprite.AnimationControl.CurrentCell.Height);

			return s;
		}

		/// <summary>
		/// Builds a new background sprite whose set name ends in the random value, for example 1
		/// gives Title_BG_1. It is scaled 1.6× and placed at (0, -180), so scrolling always
		/// restarts at X = 0.
		/// </summary>
		private SimpleSpriteEntity	PickBGGraphic()
		{
			int			_Set		= Globals.Rand.Next(2);
			string		animName	= "Title_BG_"+_Set;
			SimpleSpriteEntity	s	= new SimpleSpriteEntity(animName);

			s.Sprite.PlayAnimation("BG");
			s.UseCustomSpriteSize = true;
			s.OverrideSpriteScale = 1.6f;
			s.Position = new Vector2(0,-180);

			return s;
		}

		/// <summary>
		/// Any reconnect restores the start prompt and refreshes the snapshot, so WaitForStart
		/// polls the returned pads.
		/// </summary>
		private void mCtrlMon_ControllerReconnected(object sender, List<PlayerIndex> changedPlayers)
		{
			mControllerInfoDisplay.Text = CtrlrText_PressStart;
			mConnectedControllers = Globals.CtrlMonitor.ConnectedControllers;
		}

		/// <summary>
		/// Acts only when the last pad is gone. A single disconnect while others remain is ignored.
		/// </summary>
		private void mCtrlMon_ControllerDisconnected(object sender, List<PlayerIndex> changedPlayers)
		{
			if (Globals.CtrlMonitor.ConnectedControllerCount == 0)
			{
				mControllerInfoDisplay.Text = CtrlrText_ConnectCtrlr;

				if (    (mMode == TitleScreenState.WaitForLevel)
					||  (mMode == TitleScreenState.WaitForWorld) )
				{
					// Drops the world list and world screen so they do not keep reading input. The
					// options element is left as it is.
					mWorldListElement = null;
					mWorldScreenElement = null;
				}

				// Returns to the start prompt and fades the menu icons out, so play must be
				// restarted with Start.
				GoToWaitForStart();
			}
		}

		/// <summary>
		/// Order matters. The monitor updates first so the disconnect handlers can change mMode
		/// before the state handler runs, and shared updates and drawing happen after the state
		/// logic.
		/// </summary>
		public override void Execute(GameTime gameTime)
		{
			base.Execute(gameTime);

			Globals.CtrlMonitor.Update(gameTime);

			switch (mMode)
			{
				case TitleScreenState.WaitForStart:
					DoWaitForStart(gameTime);
				break;

				case TitleScreenState.WaitForMenuInput:
					DoWaitForMenuInput(gameTime);
				break;

				case TitleScreenState.SelectionChoosen:
					DoSelectionChoosen(gameTime);
				break;

				case TitleScreenState.WaitForWorld:
					DoWaitForWorldSelection(gameTime);
				break;

				case TitleScreenState.WaitForTutorial:
					DoWaitForTutorialSelection(gameTime);
				break;

				case TitleScreenState.WaitForLevel:
					DoWaitForLevelSelection(gameTime);
				break;

				case TitleScreenState.WaitForOptions:
					DoWaitForOptions(gameTime);
				break;

			}//switch (mMode)

			// now do generalized updates, these happen regardless of whether display is
			// on or off.
			UpdateScrollingBG(gameTime);
			// These updates run in every state, so background scrolling and fades continue behind
			// the sub-screens.
			mRandomBG.Update(gameTime);
			mTitleScreenBGOverlay.Update(gameTime);
			mCompanyGraphic.Update(gameTime);
			mGameNameGraphic.Update(gameTime);
			mStripGraphic.Update(gameTime);
			mControllerInfoDisplay.Update(gameTime);
			mMenu_PlayGame.Update(gameTime);
			mMenu_Tutorial.Update(gameTime);
			mMenu_Options.Update(gameTime);
			mMenu_Credits.Update(gameTime);
			mMenu_Exit.Update(gameTime);

			// The session exists only after Start has been pressed. Before that, none of the
			// sub-screen elements receive input.
			if (    (GameSession.Instance() != null)
				&&  (GameSession.Instance().GetPrimarySession() != null) )
			{
				// Only the primary session's pad drives the sub-screens. The same state is passed
				// to each element that currently exists.
				GamePadState gps = GamePad.GetState(GameSession.Instance().GetPrimarySession().PlayerIndex);

				if (mWorldListElement != null)
				{
					mWorldListElement.HandleInput(gps);
					mWorldListElement.Update(gameTime);
				}

				if (mWorldScreenElement != null)
				{
					mWorldScreenElement.HandleInput(gps);
					mWorldScreenElement.Update(gameTime);
				}

				if (mOptionsScreenElement != null)
				{
					mOptionsScreenElement.HandleInput(gps);
					mOptionsScreenElement.Update(gameTime);
				}
			}

			// Every drawable is queued again on each frame. Which layer an object goes to decides
			// whether it draws behind or in front of the others.
			ManticoreEngine.Renderer.DisplayList.AddObject(mRandomBG,				Manticore.Graphics.DisplayList.Layer.BG1);
			ManticoreEngine.Renderer.DisplayList.AddObject(mMenu_PlayGame,			Manticore.Graphics.DisplayList.Layer.MainPlus);
			ManticoreEngine.Renderer.DisplayList.AddObject(mMenu_Tutorial,			Manticore.Graphics.DisplayList.Layer.MainPlus);
			ManticoreEngine.Renderer.DisplayList.AddObject(mMenu_Options,			Manticore.Graphics.DisplayList.Layer.MainPlus);
			ManticoreEngine.Renderer.DisplayList.AddObject(mMenu_Credits,			Manticore.Graphics.DisplayList.Layer.MainPlus);
			ManticoreEngine.Renderer.DisplayList.AddObject(mMenu_Exit,				Manticore.Graphics.DisplayList.Layer.MainPlus);
			ManticoreEngine.Renderer.DisplayList.AddObject(mStripGraphic, 			Manticore.Graphics.DisplayList.Layer.FG0);
			ManticoreEngine.Renderer.DisplayList.AddObject(mCompanyGraphic,			Manticore.Graphics.DisplayList.Layer.HUD);

			// The game title graphic is hidden once a sub-screen such as the world list or options
			// is open.
			if (    (mMode == TitleScreenState.WaitForMenuInput)
				||  (mMode == TitleScreenState.WaitForStart) )
			{
				ManticoreEngine.Renderer.DisplayList.AddObject(mGameNameGraphic,		Manticore.Graphics.DisplayList.Layer.HUD);
			}

			ManticoreEngine.Renderer.DisplayList.AddObject(mControllerInfoDisplay,	Manticore.Graphics.DisplayList.Layer.HUD);
		}

		/// <summary>
		/// Opens the options screen on first entry. It returns to the menu only when a back request
		/// arrives and at least 150 ms have passed since the last cooldown reset.
		/// </summary>
		private void DoWaitForOptions(GameTime gameTime)
		{
			mCoolDownTimeElapsed = mCoolDownTimeElapsed.Add(gameTime.ElapsedGameTime);

			if (mOptionsScreenElement == null)
			{
				mOptionsScreenElement = new UIOptionsScreen(	"Options Screen",
																new Rectangle() 
															);
			}

			if (    (mOptionsScreenElement.BackSelectionMade)
				&&  (mCoolDownTimeElapsed >= TimeSpan.FromMilliseconds(BackButtonCoolDownTimeInMS)) )
			{
				GoToWaitForMenuInput();
				// Nulling the element stops Execute from updating it and makes the next visit
				// build a fresh one.
				mOptionsScreenElement = null;
				mCoolDownTimeElapsed = TimeSpan.Zero;
			}
		}

		/// <summary>
		/// Waits out the back cooldown and then jumps straight to the level screen for the first
		/// tutorial world. It stays in this state if the tutorial list is not loaded.
		/// </summary>
		private void DoWaitForTutorialSelection(GameTime gameTime)
		{
			mCoolDownTimeElapsed = mCoolDownTimeElapsed.Add(gameTime.ElapsedGameTime);

			if (    (GameSession.Instance().TutorialWorldList != null)
				&&  (GameSession.Instance().TutorialWorldList.Worlds != null) 
				&& (mCoolDownTimeElapsed >= TimeSpan.FromMilliseconds(BackButtonCoolDownTimeInMS)) )
			{
				mMode = TitleScreenState.WaitForLevel;
				// Worlds[0] is taken as the tutorial world, so the list must hold at least one
				// entry by this point.
				GameSession.Instance().GetPrimarySession().SelectedWorldInfo = GameSession.Instance().TutorialWorldList.Worlds[0];
				mCoolDownTimeElapsed = TimeSpan.Zero;
				mWorldListElement = null;
			}
		}

		/// <summary>
		/// Lazily builds the non-tutorial world list. A selection moves on to the level screen at
		/// once, while back goes to the menu only after the cooldown.
		/// </summary>
		private void DoWaitForWorldSelection(GameTime gameTime)
		{
			mCoolDownTimeElapsed = mCoolDownTimeElapsed.Add(gameTime.ElapsedGameTime);

			if (mWorldListElement == null)
			{
				mWorldListElement = new UIWorldList("worldList"
												   ,new Rectangle() 
												   ,false//not tutorial
												   );
			}

			if (mWorldListElement.SelectionMade)
			{
				mMode = TitleScreenState.WaitForLevel;
				// Stored on the session so DoWaitForLevelSelection can build the world screen for
				// it.
				GameSession.Instance().GetPrimarySession().SelectedWorldInfo = mWorldListElement.SelectedWorld;
				mWorldListElement = null;
			}
			else if (mWorldListElement.BackSelected)
			{
				if (mCoolDownTimeElapsed >= TimeSpan.FromMilliseconds(BackButtonCoolDownTimeInMS))
				{
					GoToWaitForMenuInput();
					mWorldListElement = null;
					mCoolDownTimeElapsed = TimeSpan.Zero;
				}
				else
				{
					// A back press that comes too soon is discarded rather than held, so the
					// player has to press again.
					mWorldListElement.BackSelected = false;
				}
			}
		}

		/// <summary>
		/// Builds the world screen for the selected world on first entry and clears the controller
		/// prompt. Back returns to the world list, or to the menu for tutorial worlds, once the
		/// cooldown has passed.
		/// </summary>
		private void DoWaitForLevelSelection(GameTime gameTime)
		{
			mCoolDownTimeElapsed = mCoolDownTimeElapsed.Add(gameTime.ElapsedGameTime);

			if (mWorldScreenElement == null)
			{
				mWorldScreenElement = new UIWorldScreen("worldScreen"
													   ,new Rectangle() 
													   ,GameSession.Instance().GetPrimarySession().SelectedWorldInfo
													   );
				mControllerInfoDisplay.Text = string.Empty;
			}

			if (mWorldScreenElement.BackSelectionMade)
			{
				if (mCoolDownTimeElapsed >= TimeSpan.FromMilliseconds(BackButtonCoolDownTimeInMS))
				{
					mWorldScreenElement = null;

					// The world name decides where back leads. Tutorial worlds skip the world list
					// and go to the menu, because the tutorial path never showed one.
					if(!GameSession.Instance().GetPrimarySession().SelectedWorldInfo.WorldName.Contains("Tutorial"))
					{

						mMode = TitleScreenState.WaitForWorld;
						mWorldScreenElement = null;
					}
					else
					{
						GoToWaitForMenuInput();
						mWorldListElement = null;
					}
					mCoolDownTimeElapsed = TimeSpan.Zero;
				}
				else
				{
					mWorldScreenElement.BackSelectionMade = false;
				}

			}

            // When the trial state changes, a back request is raised on the world screen. The back
            // check above then handles it on a later frame.
            if (mIsTrialMode != Guide.IsTrialMode)
            {
                mIsTrialMode = Guide.IsTrialMode;
                mWorldScreenElement.BackSelectionMade = true;
            }

            // Trial text is queued from here, so it appears only on the level screen.
            if (Guide.IsTrialMode)
            {
                mTrialModeText.Update(gameTime);
                ManticoreEngine.Renderer.DisplayList.AddObject(mTrialModeText, Manticore.Graphics.DisplayList.Layer.HUD);
            }
		}
			
		/// <summary>
		/// Polls each pad in the snapshot. Start on a connected pad creates the primary session
		/// from that pad, loads and then saves its data, and moves on to the menu or dev mode.
		/// </summary>
		private void WaitForStart()
		{
			for (int i = 0;i < mConnectedControllers.Length;i++)
			{
				GamePadState s = GamePad.GetState(mConnectedControllers[i]);

				if (s.IsConnected)
				{
					if(	s.Buttons.Start == ButtonState.Pressed)
					{
						CreatePlayerSession(mConnectedControllers[i]);
						// Loading comes before saving, so a save written here carries the existing
						// data rather than a blank session.
						GameSession.Instance().GetPrimarySession().LoadFromDisk();
						GameSession.Instance().GetPrimarySession().SaveToDisk();
						// When dev arguments are set, this leaves the title screen for DevMode
						// instead of showing the menu.
						if (Globals.DevModeArgs != null)
							Globals.GameModeMgr.ChangeGameMode("DevMode", Globals.DevModeArgs);
						else
							GoToWaitForMenuInput();
					}
				}
			}
		}

		private void CreatePlayerSession(PlayerIndex primaryControllerIndex)
		{
			GameSession.Instance().CreatePlayerSession(primaryControllerIndex);
		}

		/// <summary>
		/// Reads the left stick and d-pad of the primary session. Left or right beyond ±0.4 on the
		/// stick moves the selection and starts the 175 ms cooldown. A is accepted only while the
		/// cooldown is zero.
		/// </summary>
		private void HandleInput(GameTime gameTime)
		{
			Vector2 s = GameSession.Instance().GetPrimarySession().Controller.State.Current.ThumbSticks.Left;
			bool pressed_a = GameSession.Instance().GetPrimarySession().Controller.State.Pressed_A;

			if(mInputCooldown == 0)
			{
				if(	(s.X < -0.4f) || (GameSession.Instance().GetPrimarySession().Controller.State.Pressed_DPadLeft) )
				{
					SelectLeft();
					ManticoreEngine.Sound.PlaySound(Sound_SelectionChange);
					mInputCooldown = InputCooldown;
				}
				else if(	(s.X > 0.4f) || (GameSession.Instance().GetPrimarySession().Controller.State.Pressed_DPadRight) )
				{
					SelectRight();
					ManticoreEngine.Sound.PlaySound(Sound_SelectionChange);
					mInputCooldown = InputCooldown;
				}
				else if(	pressed_a)
				{
					GoToSelectionChoosen(mSelectedMenuItem);
				}
			}
			else
			{
				// Uses the Milliseconds part of the elapsed time. For example, at 16 ms per frame,
				// 175 ms of cooldown lasts 11 frames, clamping at 0 on the last one.
				mInputCooldown -= gameTime.ElapsedGameTime.Milliseconds;
				if(mInputCooldown <= 0)
				{
					mInputCooldown = 0;
				}
			}
		}

		/// <summary>
		/// Moves the highlight one item right, wrapping from Exit to PlayGame, and records which
		/// icon grows and which shrinks.
		/// </summary>
		private void SelectRight()
		{
			switch (mSelectedMenuItem)
			{
				case MenuItem.None:
					mSelectedMenuItem = MenuItem.PlayGame;
					mSelectedIcon_Ref = mMenu_PlayGame;
					mDeselectingIcon_Ref = null;
				break;
				
				case MenuItem.PlayGame:
					mSelectedMenuItem = MenuItem.Tutorial;
					mSelectedIcon_Ref = mMenu_Tutorial;
					mDeselectingIcon_Ref = mMenu_PlayGame;
				break;
				
				case MenuItem.Tutorial:
					mSelectedMenuItem = MenuItem.Options;
					mSelectedIcon_Ref = mMenu_Options;
					mDeselectingIcon_Ref = mMenu_Tutorial;
				break;
				
				case MenuItem.Options:
					mSelectedMenuItem = MenuItem.Credits;
					mSelectedIcon_Ref = mMenu_Credits;
					mDeselectingIcon_Ref = mMenu_Options;
				break;
				
				case MenuItem.Credits:
					mSelectedMenuItem = MenuItem.Exit;
					mSelectedIcon_Ref = mMenu_Exit;
					mDeselectingIcon_Ref = mMenu_Credits;
				break;
				
				case MenuItem.Exit:
					mSelectedMenuItem = MenuItem.PlayGame;
					mSelectedIcon_Ref = mMenu_PlayGame;
					mDeselectingIcon_Ref = mMenu_Exit;
				break;
			}
			
			// Both states are set even when the deselecting icon is null. ProcessScaling ignores a
			// null entity.
			mSelectedIconState =	IconState.Growing;
			mDeselectingIconState =	IconState.Shrinking;
		}

		/// <summary>
		/// Mirror of SelectRight: one item left, wrapping from PlayGame to Exit.
		/// </summary>
		private void SelectLeft()
		{
			switch (mSelectedMenuItem)
			{
				case MenuItem.None:
					mSelectedMenuItem = MenuItem.PlayGame;
					mSelectedIcon_Ref = mMenu_PlayGame;
					mDeselectingIcon_Ref = null;
				break;
				
				case MenuItem.PlayGame:
					mSelectedMenuItem = MenuItem.Exit;
					mSelectedIcon_Ref = mMenu_Exit;
					mDeselectingIcon_Ref = mMenu_PlayGame;
				break;
				
				case MenuItem.Tutorial:
					mSelectedMenuItem = MenuItem.PlayGame;
					mSelectedIcon_Ref = mMenu_PlayGame;
					mDeselectingIcon_Ref = mMenu_Tutorial;
				break;
				
				case MenuItem.Options:
					mSelectedMenuItem = MenuItem.Tutorial;
					mSelectedIcon_Ref = mMenu_Tutorial;
					mDeselectingIcon_Ref = mMenu_Options;
				break;
				
				case MenuItem.Credits:
					mSelectedMenuItem = MenuItem.Options;
					mSelectedIcon_Ref = mMenu_Options;
					mDeselectingIcon_Ref = mMenu_Credits;
				break;
				
				case MenuItem.Exit:
					mSelectedMenuItem = MenuItem.Credits;
					mSelectedIcon_Ref = mMenu_Credits;
					mDeselectingIcon_Ref = mMenu_Exit;
				break;
			}
			
			mSelectedIconState =	IconState.Growing;
			mDeselectingIconState =	IconState.Shrinking;
		}

		/// <summary>
		/// Moves the background left by 0.03 px per ms. Once it is fully opaque and past -630, a
		/// fade-out starts. After the alpha reaches exactly 0, a new background from PickBGGraphic
		/// fades in from X = 0.
		/// </summary>
		private void UpdateScrollingBG(GameTime gameTime)
		{
			// scroll bg.
			mRandomBG.X -= BGCrawlSpeed * gameTime.ElapsedGameTime.Milliseconds;
			// trigger fade outs/fade ins.

			if (mRandomBG.Sprite.Alpha == 1.0f && mRandomBG.X <= BGChangeTriggerPosition)
			{
				// The Alpha == 1.0 guard stops the fade-out from being restarted on each frame
				// once the alpha starts dropping.
				mRandomBG.Sprite.FadeOut(0.5f);
			}
			else if (mRandomBG.Sprite.Alpha == 0.0f)
			{
				// The replacement is forced to alpha 0 before its fade-in, so it appears
				// gradually. While its alpha is between 0 and 1, neither branch runs.
				mRandomBG = PickBGGraphic();
				mRandomBG.Sprite.Alpha = 0.0f;
				mRandomBG.Sprite.FadeIn(0.5f);
			}
		}
		
		/// <summary>
		/// Shows the start prompt and fades all menu icons out over the same 2.5 time value that
		/// GoToWaitForMenuInput uses to fade them in.
		/// </summary>
		private void GoToWaitForStart()
		{
			mMode = TitleScreenState.WaitForStart;
			mControllerInfoDisplay.EnableDrawing = true;
			
			mMenu_PlayGame.Sprite.FadeOut(2.5f);
			mMenu_Tutorial.Sprite.FadeOut(2.5f);
			mMenu_Options.Sprite.FadeOut(2.5f);
			mMenu_Credits.Sprite.FadeOut(2.5f);
			mMenu_Exit.Sprite.FadeOut(2.5f);
		}
		
		/// <summary>
		/// Toggles the prompt's visibility every 450 ms and then polls for Start. A counter at or
		/// below zero triggers a toggle and reloads the delay.
		/// </summary>
		private void DoWaitForStart(GameTime gameTime)
		{
			if(mBlinkCounter <= 0)
			{
				mBlinkCounter = PressStartBlinkDelay;
				
				mControllerInfoDisplay.EnableDrawing = !mControllerInfoDisplay.EnableDrawing;
			}
			else
			{
				mBlinkCounter -= gameTime.ElapsedGameTime.Milliseconds;
			}
			
			WaitForStart();
		}

		/// <summary>
		/// Resets every icon to the deselected scale and sets the selection to None. SelectRight
		/// then highlights PlayGame. If ForceTutorialSelected is set, the selection starts at
		/// PlayGame, so SelectRight highlights Tutorial and PlayGame shrinks.
		/// </summary>
		private void GoToWaitForMenuInput()
		{
			mMode = TitleScreenState.WaitForMenuInput;
			mControllerInfoDisplay.EnableDrawing = false;
			mSelectedMenuItem = MenuItem.None;
			
			mMenu_PlayGame.OverrideSpriteScale	= DeselectedScaleLowerBound;
			mMenu_Tutorial.OverrideSpriteScale	= DeselectedScaleLowerBound;
			mMenu_Options.OverrideSpriteScale		= DeselectedScaleLowerBound;
			mMenu_Credits.OverrideSpriteScale		= DeselectedScaleLowerBound;
			mMenu_Exit.OverrideSpriteScale		= DeselectedScaleLowerBound;
			
			// Requires a primary session, so this may only be called after Start has created one.
			PlayerSession s = GameSession.Instance().GetPrimarySession();
			
			if(s.PlayerSaveData.ForceTutorialSelected == true)
			{
				mSelectedMenuItem = MenuItem.PlayGame;
			}

			SelectRight();
			
			mMenu_PlayGame.Sprite.FadeIn(2.5f);
			mMenu_Tutorial.Sprite.FadeIn(2.5f);
			mMenu_Options.Sprite.FadeIn(2.5f);
			mMenu_Credits.Sprite.FadeIn(2.5f);
			mMenu_Exit.Sprite.FadeIn(2.5f);
		}
		
		/// <summary>
		/// Refreshes the session before reading input, so HandleInput sees the current controller
		/// state. Both icons then scale by the same elapsed time.
		/// </summary>
		private void DoWaitForMenuInput(GameTime gameTime)
		{
			GameSession.Instance().Update();
			
			HandleInput(gameTime);
			ProcessScaling(mSelectedIcon_Ref,ref mSelectedIconState,gameTime.ElapsedGameTime.Milliseconds);
			ProcessScaling(mDeselectingIcon_Ref,ref mDeselectingIconState,gameTime.ElapsedGameTime.Milliseconds);
		}
		
		/// <summary>
		/// Moves one icon's scale toward its target by 0.005 per ms and clamps at the bound. For
		/// example, a 16 ms frame adds 0.08, so growing from 0.45 reaches 1.0 on the seventh frame.
		/// </summary>
		private void ProcessScaling(SimpleSpriteEntity entity, ref IconState state, int elapsedMS)
		{
			if(entity != null)
			{
				switch (state)
				{
					case IconState.Growing:
						entity.OverrideSpriteScale += IconScalingRate*elapsedMS;
						
						if(entity.OverrideSpriteScale >= 1f)
						{
							entity.OverrideSpriteScale = 1f;
							state = IconState.Selected;
						}
						break;
						
					case IconState.Shrinking:
						entity.OverrideSpriteScale -= IconScalingRate*elapsedMS;
						
						if(entity.OverrideSpriteScale <= DeselectedScaleLowerBound)
						{
							entity.OverrideSpriteScale = DeselectedScaleLowerBound;
							state = IconState.Unselected;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Records the choice and plays the click sound. The actual transition waits for the icons
		/// to fade in DoSelectionChoosen.
		/// </summary>
		private void GoToSelectionChoosen(MenuItem choosenItem)
		{
			mMode = TitleScreenState.SelectionChoosen;
			mChoosenMenuItem = choosenItem;
			ManticoreEngine.Sound.PlaySound("SelectionClicked");
		}
		
		/// <summary>
		/// Starts the icon fade-out, which is repeated on each frame, and branches on the chosen
		/// item once the PlayGame icon is fully transparent. That icon stands in for all five,
		/// since they fade together.
		/// </summary>
		private void DoSelectionChoosen(GameTime gameTime)
		{
			// fade out all icons.
			mMenu_PlayGame.Sprite.FadeOut(5.5f);
			mMenu_Tutorial.Sprite.FadeOut(5.5f);
			mMenu_Options.Sprite.FadeOut(5.5f);
			mMenu_Credits.Sprite.FadeOut(5.5f);
			mMenu_Exit.Sprite.FadeOut(5.5f);

			// when choosen selection is faded out, move onto next state.
			if (mMenu_PlayGame.Sprite.Alpha == 0f)
			{
				switch (mChoosenMenuItem)
				{
					case MenuItem.PlayGame:
						mMode = TitleScreenState.WaitForWorld;
						break;

					case MenuItem.Tutorial:
						{
							// Resets the last-loaded level to 1 only when switching to the
							// tutorial from another world, so an earlier tutorial position is
							// kept.
							if (Globals.LastWorldLoaded != "Tutorial")
							{
								Globals.LastWorldLoaded = "Tutorial";
								Globals.LastLevelLoaded = 1;
							}

							mMode = TitleScreenState.WaitForTutorial;

							PlayerSession s = GameSession.Instance().GetPrimarySession();
							// The force flag is cleared and saved at once, so the menu default
							// goes back to PlayGame on later visits.
							s.PlayerSaveData.ForceTutorialSelected = false;
							s.SaveToDisk();
						}
						break;

					case MenuItem.Credits:
						Globals.GameModeMgr.ChangeGameMode("CreditsMode", null);
						break;

					case MenuItem.Options:
						mMode = TitleScreenState.WaitForOptions;
						break;

					case MenuItem.Exit:
						// Returns right away, so nothing else in this frame's handler runs after
						// the exit request.
						Globals.MainGame.Exit();
						return;

					default:
						{
							// None falls back to the menu, with the icons fading back in.
							GoToWaitForMenuInput();
						}
						break;
				}
			}
		}

		/// <summary>
		/// Detaches from the shared controller monitor. It must stay paired with the subscriptions
		/// in Initialize, or the handlers would pile up on each re-entry.
		/// </summary>
		public override void Shutdown()
		{
			base.Shutdown();

			Globals.CtrlMonitor.ControllerDisconnected -= mCtrlMon_ControllerDisconnected;
			Globals.CtrlMonitor.ControllerReconnected -= mCtrlMon_ControllerReconnected;
		}
	}
}
