using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Manticore;
using Manticore.Level;
using Manticore.Objects;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Ramen.Objects.System.Commands;
using Ramen.Objects.System.UI.ElementFactory;

namespace Ramen.Objects.System.UI
{
    /// <summary>
    /// This class is used to provide an interface for the options screen of the game.
    /// </summary>
    public class UIOptionsScreen : UIWindow
    {

        #region Constants
        private const string UIElementEntityName = "UI_Set_c";
        private const int XStartPos = 275;
        private const int YStartPos = 150;
        #endregion
        #region Construction

        /// <summary>
        /// This constructor is used to create the options UI screen.
        /// </summary>
        /// <param name="name">The name of the options screen.</param>
        /// <param name="bounds">The bounds of the options screen.</param>
        public UIOptionsScreen(string name, Rectangle bounds)
            : base(name, bounds)
        {

            // The input handler is created before InitializeEx so it exists when the controls and
            // focus are set up.
            mHandler = UIInputHandler.Instance(this);

            // The screen skips the partition system and culling, so it is drawn no matter where
            // the camera is.
            IgnorePartitionSystem = true;
            IgnorePartitionCulling = true;
            mBackSelected = false;

            mButtonLegend = new XboxButtonLegend(true, false);
            InitializeEx();
        }

        public void InitializeEx()
        {
            InitiateUI();
        }

        public override void Initialize(EntityStubXML stub)
        {
            base.Initialize(stub);
        }

        private void CreateBackButton()
        {
            Rectangle bounds = new Rectangle(100, 50, 0, 0);
            mBackButton = new LevelBackButton(ElementFactory.ButtonFactory.ButtonTypes.LevelBack.ToString(), this);
            mBackButton.Bounds = bounds;
        }
        #endregion
        #region World Menu
        private void InitiateUI()
        {
            // Clearing first lets ForceUpdate rebuild the screen without keeping duplicate volume
            // controls.
            Controls.Clear();
            CreateBackButton();

            // The primary session is reloaded from disk before the volume controls are built, so
            // they can start from the stored settings.
            PlayerSession currentSession = GameSession.Instance().GetPrimarySession();
            currentSession.LoadFromDisk();

            mFgVolumeControl = new VolumeControl("fgControl", this, SoundManager.PlayChannels.Foreground);
            mFgVolumeControl.Bounds = new Rectangle(300, 230, 640, 96);
            mBgVolumeControl = new VolumeControl("bgControl", this, SoundManager.PlayChannels.Background);
            mBgVolumeControl.Bounds = new Rectangle(300, 400, 640, 96);
            Controls.Add(mFgVolumeControl);
            Controls.Add(mBgVolumeControl);
            mBgVolumeLabel = new TextObject("BgVolumeLabel", "Motorwerk32");
            mFgVolumeLabel = new TextObject("FgVolumeLabel", "Motorwerk32");
            mOptionsScreenLabel = new TextObject("OptionsScreenLabel", "Motorwerk48");
            mOptionsScreenLabel.Text = "Options";


            mOptionsScreenLabel.Position = new Vector2(500, 60);
            // Each volume label sits 630 to the right of and 15 below its control; for the control
            // at (300, 230) that is (930, 245).
            mFgVolumeLabel.Position = new Vector2(630 + mFgVolumeControl.Bounds.X, 15 + mFgVolumeControl.Bounds.Y);
            mBgVolumeLabel.Position = new Vector2(630 + mBgVolumeControl.Bounds.X, 15 + mBgVolumeControl.Bounds.Y);


            // Focus starts on the back button, found by the same name it was created with.
            SetFocus(ButtonFactory.ButtonTypes.LevelBack.ToString());

        }
        #endregion 
        #region Core Overrides

        /// <summary>
        /// This method is used to respond to state gamepad input in a way appropriate for the to this particular class.
        /// </summary>
        /// <param name="state"></param>
        public override void HandleInput(GamePadState state)
        {
            mHandler.HandleInput(state);
            PreviousState = state;
        }

        /// <summary>
        /// This mehtod is used to respond to a "ok" input command.
        /// </summary>
        public override void PressedOK()
        {
            mHandler.PressedOK();
            base.PressedOK();
        }

        /// <summary>
        /// This method is used to respond to a "cancel" input command.
        /// </summary>
        public override void PressedCancel()
        {
            // Cancel acts as if the back button had been pressed, which saves the settings and
            // sets BackSelectionMade.
            mBackButton.DoPressedWork();
            base.PressedCancel();
        }

        /// <summary>
        /// This method is used to do periodic operation on this instance.
        /// </summary>
        /// <param name="gameTime">Reference to the current game time.</param>
        public override void Update(GameTime gameTime)
        {
            mButtonLegend.Update();
            // The volumes are shown as whole percentages, so a volume of 0.756 is displayed as 76.
            mBgVolumeLabel.Text = Math.Round(mBgVolumeControl.Volume * 100.0f).ToString();
            mFgVolumeLabel.Text = Math.Round(mFgVolumeControl.Volume * 100.0f).ToString();

 
            // The labels are queued again every frame.
            ManticoreEngine.Renderer.DisplayList.AddObject(mOptionsScreenLabel, Layer.HUD);
            ManticoreEngine.Renderer.DisplayList.AddObject(mBgVolumeLabel, Layer.HUD);
            ManticoreEngine.Renderer.DisplayList.AddObject(mFgVolumeLabel, Layer.HUD);
            base.Update(gameTime);
        }
        #endregion
        #region Option Screen Accessors
        /// <summary>
        /// Returns whether the back selection has been made.
        /// </summary>
        public bool BackSelectionMade
        {
            get { return mBackSelected; }
            set { mBackSelected = value; }
        }

        public void ForceUpdate()
        {
            InitiateUI();
        }
        #endregion

        private UIInputHandler mHandler;
        private bool mBackSelected;
        private LevelBackButton mBackButton;
        private VolumeControl mBgVolumeControl;
        private TextObject mBgVolumeLabel;
        private VolumeControl mFgVolumeControl;
        private TextObject mFgVolumeLabel;
        private TextObject mOptionsScreenLabel;

        private XboxButtonLegend mButtonLegend;

        /// <summary>
        /// Settings are written to disk before the flag is set, so whoever polls BackSelectionMade
        /// sees saved values.
        /// </summary>
        internal void SetBackSelected()
        {
            GameSession.Instance().GeneralSaveDataHandler.SaveToDisk();
            mBackSelected = true;
        }
    }
}
