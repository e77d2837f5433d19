/*
 * Shows a menu over a still image of the last frame rendered without the HUD, and closes it on a
 * fresh press of Start. Initialize takes that frame buffer as the background texture and sets the
 * renderer flags. Each Update first handles input and then, until the menu has closed, draws the
 * background on the HUD layer at the camera location. Closing switches the HUD back to in-game
 * play and the game mode to normal execution.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Physics;
using Manticore.Graphics;

using Ramen.Objects.System;

namespace Ramen.Objects.System.UI
{
    /// <summary>
    /// In-game menu shown over the last rendered frame; pressing Start again closes it.
    /// </summary>
    public class InGameMenu : BaseHUD
    {
        public enum MenuStage
        {
            InitialDisplay,
            Closing,
        }

        SimpleTextureEntity mBG;
        Vector2 mHD_MainNavMenuPosition;
        Vector2 mHD_ContentWindowPosition;
        private bool mContinueWithUpdate;

        /// <summary>
        /// Stays false until Start is seen released, so a Start press already held when the menu
        /// appears cannot close it; Start must be released and pressed again.
        /// </summary>
        private bool mCanExitMenu;

        public InGameMenu() : base()
        {
            mHD_MainNavMenuPosition = new Vector2(0, 85);
            mHD_ContentWindowPosition = new Vector2(300, 85);

            mCanExitMenu = false;
        }

        public override void Initialize()
        {
            mBG = new SimpleTextureEntity();
            mBG.SetTexture(ManticoreEngine.Renderer.FrameBufferNoHUD);

            mContinueWithUpdate = true;

            ChangeMenu(MenuStage.InitialDisplay);
            ManticoreEngine.Renderer.DoRenderTheTarget = false;
            ManticoreEngine.Renderer.DoNotUpdateRenderTarget = true;
        }

        public override void Update(GameTime gameTime)
        {
            HandleInput();

            if (mContinueWithUpdate)
            {
                mBG.Position = ManticoreEngine.Camera.LocationF;
                ManticoreEngine.Renderer.DisplayList.AddObject(mBG, DisplayList.Layer.HUD);
            }

        }

        private void HandleInput()
        {
            VirtualController controller = GameSession.Instance().GetPrimarySession().Controller;

            if (controller.IsActionPressed(ControlAction.Start) == false &&
                mCanExitMenu == false)
            {
                mCanExitMenu = true;
            }

            if (controller.IsActionPressed(ControlAction.Start) &&
                     mCanExitMenu == true)
            {
                CloseMenu();
            }
        }

        private void CloseMenu()
        {
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
            Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Normal;
            ManticoreEngine.Renderer.SetFrameDeferral();

            // Stops later Update calls from drawing the background.
            mContinueWithUpdate = false;
        }

        public void SignalConfirmation(bool confirmYes)
        {
        }

        public void ChangeMenu(MenuStage menu)
        {
        }
    }
}
