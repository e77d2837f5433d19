/*
 * Pause screen HUD that shows a captured frame as a backdrop behind a PauseMenuWindow and closes
 * when Start is pressed again. Initialize builds and focuses the window and grabs the frame buffer
 * without the HUD. Each Update polls the primary controller, queues the backdrop on the HUD layer
 * and updates the window. CloseMenu switches the HUD and game modes back to play and stops the
 * backdrop and the window's input, while the window itself keeps getting Update calls.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using static Manticore.Graphics.DisplayList;

namespace Ramen.Objects.System.UI
{
    public class PauseMenu : BaseHUD
    {
        public enum MenuStage
        {
            InitialDisplay,
            Closing
        }

        private const int CommandBack = ControlAction.Start;

        private SimpleTextureEntity mBG;
        private Vector2 mHD_MainNavMenuPosition;
        private Vector2 mHD_ContentWindowPosition;
        private bool mContinueWithUpdate;

        protected bool mCanExitMenu;
        private bool mExitMenu;

        protected UIWindow mCurrentlyFocusedWindow;

        
        /*
         * construct and set default
         */
        public PauseMenu()
        {
            mHD_MainNavMenuPosition = new Vector2(0, 85);
            mHD_ContentWindowPosition = new Vector2(300, 85);
            mCanExitMenu = true;
            mExitMenu = false;
        }

        public override void Initialize()
        {
           // The window spans the full HD screen size taken from Globals.
           mCurrentlyFocusedWindow = new PauseMenuWindow("PauseMenu",new Rectangle(0, 0, Globals.ScreenWidth_HD, Globals.ScreenHeight_HD));
           mCurrentlyFocusedWindow.Position = new Vector2(0, 0);
           mCurrentlyFocusedWindow.SetFocus();
           
           // grab a copy of the frame buffer - rendering for pause, etc
           mBG = new SimpleTextureEntity();
           mBG.SetTexture(ManticoreEngine.Renderer.FrameBufferNoHUD);
           
           mContinueWithUpdate = true;
           ChangeMenu(MenuStage.InitialDisplay);

           // needed cause each window sets this
           ManticoreEngine.Renderer.DoRenderTheTarget = false;
           ManticoreEngine.Renderer.DoNotUpdateRenderTarget = true;
        }
       
        /*
        * Update the responsible ui element(s)
        */
        public override void Update(GameTime gameTime)
        {
            HandleInput();
            
            if (mContinueWithUpdate)
            {
                // Placed at the camera location so the captured frame covers the current view
                // wherever the camera is.
                mBG.Position = ManticoreEngine.Camera.LocationF;
                ManticoreEngine.Renderer.DisplayList.AddObject(mBG, Layer.HUD);
            }
            
            mCurrentlyFocusedWindow.Update(gameTime);
        }

        private void HandleInput()
        {
            VirtualController ctrl = GameSession.Instance().GetPrimarySession().Controller;

            // delayed back option
            if (!ctrl.IsActionPressed(CommandBack) && mCanExitMenu)
            {
                // Exit is armed only after Start has been seen released, so a press already held
                // when the menu starts cannot close it; the player must release the button and
                // press it again.
                mExitMenu = true;
            }

            // shut down the pause menu
            if (ctrl.IsActionPressed(CommandBack) && mExitMenu)
            {
                CloseMenu();
            }

            if (mContinueWithUpdate)
            {
                mCurrentlyFocusedWindow.HandleInput(ctrl.State.Current);
            }
        }
        
        private void CloseMenu()
        {
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
            Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Normal;
            ManticoreEngine.Renderer.SetFrameDeferral();
            // From now on HandleInput and Update skip the window's input and the backdrop, but the
            // window's Update still runs.
            mContinueWithUpdate = false;
        }

        /*
        * a confirmation isn't a window - its a command to the menu itself!
        */
        public void SignalConfirmation(bool confirmYes)
        {
        }

        /// <summary>
        /// The body is empty, so the call in Initialize has no effect.
        /// </summary>
        public void ChangeMenu(MenuStage menu)
        {
        }
    }
}
