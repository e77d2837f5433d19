/*
 * Owns the game's heads-up display: one active BaseHUD screen chosen through SetHUDMode, a list of
 * short-lived world texts, a dialog box and a controller-reconnect notice. Update must be called
 * every frame; it ticks each piece and queues it onto the engine display list. Short-term texts
 * and the active screen are only ticked while HUDVisible is true, but the dialog box and the
 * reconnect notice are handled either way. Other code reads the active screen through CurrentHUD
 * and the last recorded mode through Mode.
 */
using System.Collections.Generic;
using Ramen.Objects.System.UI;
using Microsoft.Xna.Framework;
using Manticore;
using Ramen.Objects.System;

namespace Ramen
{
    public class HUDManager
    {
        #region Constants

        /// <summary>
        /// Offset added to the camera location each frame, so the dialog box follows the view; with
        /// the camera at (500, 200) the box is placed at (500, 300).
        /// </summary>
        private static readonly Vector2 DialogBoxPosition = new Vector2(0, 100);

        #endregion

        /// <summary>
        /// Holds all the state information for the HUD.
        /// </summary>
        public enum HUDMode
        {
            None,
            TitleScreen,
            InGamePlaying,
            InGameMenu,
            FadeOutScreen,
            FadeInScreen,
            InstantOutScreen,
            InstantInScreen,
            LevelWonMenu,
            LevelLostMenu
        }

        /// <summary>
        /// Holds all the different modes of text channels in the hud manager.
        /// </summary>
        public enum TextChannel
        {
            World,
            HUD
        }

        /// <summary>
        /// Last mode recorded by SetHUDMode; only the InGamePlaying, InGameMenu and LevelWonMenu
        /// branches write it, so the other modes leave the previous value in place.
        /// </summary>
        private HUDMode mMode;

        /// <summary>
        /// Active screen; null when nothing is shown, which Update checks before ticking it.
        /// </summary>
        private BaseHUD mHUD;
        private DialogBox mDialogBox;
        /// <summary>
        /// Texts queued through AddText; each stays in the list, updated and drawn on every visible
        /// frame, until it reports MarkedForDeletion.
        /// </summary>
        private List<TextObject> mShortTermTexts;
        private TextObject mConnectControllerText;

        private bool mHUDVisible;

        /// <summary>
        /// Constructs the HUD manager.
        /// </summary>
        public HUDManager()
        {
            mShortTermTexts = new List<TextObject>();
            // The box spans the full HD screen width and is 160 units tall; its position is set in
            // Update rather than here.
            mDialogBox = new DialogBox(new Rectangle(0, 0, Globals.ScreenWidth_HD, 160));
            mHUD = null;
            mHUDVisible = false;
            mMode = HUDMode.None;

            mConnectControllerText = new TextObject("connectControllerYo", "Moire16");
            mConnectControllerText.OriginPreset = TextObject.OriginMode.Center;
            mConnectControllerText.Position = new Vector2(640f, 500f);
            mConnectControllerText.Text = "Please reconnect the controller";
            mConnectControllerText.TextColor = Color.White;
            mConnectControllerText.EnableBorder = true;
            mConnectControllerText.EnableDropShadow = true;
            // Hidden until ControllerDisconnectedTextVisible is set to true.
            mConnectControllerText.EnableDrawing = false;
        }

        /// <summary>
        /// Sets the HUD's current mode. color is the overlay's color for the two fade modes.
        /// </summary>
        public void SetHUDMode(HUDMode mode, FadingScreen.ColorMode color = FadingScreen.ColorMode.Black)
        {
            // Each branch that builds a screen replaces any previous screen outright and calls
            // Initialize before the next Update can tick it.
            switch (mode)
            { 
                case HUDMode.None:
                    mHUD = null;
                    break;
                case HUDMode.FadeOutScreen:
                    mHUD = new FadingScreen(FadingScreen.Mode.FadeOut, color);
                    mHUD.Initialize();
                    break;
                case HUDMode.FadeInScreen:
                    mHUD = new FadingScreen(FadingScreen.Mode.FadeIn, color);
                    mHUD.Initialize();
                    break;
                case HUDMode.InstantOutScreen:
                    // The instant modes ignore the color argument and always use black.
                    mHUD = new FadingScreen(FadingScreen.Mode.InstantOut, FadingScreen.ColorMode.Black);
                    mHUD.Initialize();
                    break;
                case HUDMode.InstantInScreen:
                    mHUD = new FadingScreen(FadingScreen.Mode.InstantIn, FadingScreen.ColorMode.Black);
                    mHUD.Initialize();
                    break;
                case HUDMode.InGamePlaying:
                    mHUD = new InGameHUD();
                    mHUD.Initialize();
                    mHUDVisible = true;
                    mMode = HUDMode.InGamePlaying;
                    break;
                case HUDMode.InGameMenu:
                    mHUD = new PauseMenu();
                    mHUD.Initialize();
                    mMode = HUDMode.InGameMenu;
                    mHUDVisible = true;
                    break;
                case HUDMode.LevelWonMenu:
                    mHUD = new LevelWonMenu();
                    mMode = HUDMode.LevelWonMenu;
                    mHUD.Initialize();
                    mHUDVisible = true;
                    break;
                case HUDMode.LevelLostMenu:
                    mHUD = new LevelLostMenu();
                    mHUD.Initialize();
                    mHUDVisible = true;
                    break;
                // TitleScreen changes nothing: the current screen, mode and visibility stay as
                // they were.
                case HUDMode.TitleScreen:
                    break;
            }
        }

        /// <summary>
        /// Adds a notification text onto the HUD.
        /// This text is removed after one frame of time
        /// and is replaced by new text each frame as necessary.
        /// (for things like ammo, health, score, etc)
        /// </summary>
        public void AddText(TextObject text, TextChannel channel)
        {
            // Only World-channel texts are stored and later drawn by Update.
            switch (channel)
            {
                case TextChannel.World:
                    mShortTermTexts.Add(text);
                    break;
                case TextChannel.HUD:
                    break;
            }
        }

        public void SetDialog(string speaker, string[] text)
        {
            // Player input is turned off before the dialog opens, so the primary player cannot act
            // while the text is shown; this method does not turn it back on.
            GameSession.Instance().GetPrimarySession().Player.EnableInput = false;
            mDialogBox.ShowDialog(speaker, text);
        }

        /// <summary>
        /// Updates all objects that might be affected by the HUD.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // Update the writable texts (texts that are updated one frame and then destroyed.
            if (mHUDVisible)
            {
                for (int i = 0; i < mShortTermTexts.Count; i++)
                {
                    if (mShortTermTexts[i].MarkedForDeletion)
                    {
                        // Decrementing i after RemoveAt keeps the loop on the element that shifted
                        // into this slot, so no text is skipped.
                        mShortTermTexts.RemoveAt(i);
                        i--;
                        continue;
                    }
                    mShortTermTexts[i].Update(gameTime);
                    // Each text is drawn on the layer it carries in its own RenderLayer.
                    ManticoreEngine.Renderer.DisplayList.AddObject(
                        mShortTermTexts[i], mShortTermTexts[i].RenderLayer);
                }
                if (mHUD != null)
                    mHUD.Update(gameTime);
            }

            // The dialog box is updated even when HUDVisible is false, and it is only moved and
            // ticked while a dialog is active.
            if (mDialogBox.IsDialogActive)
            {
                mDialogBox.Position = DialogBoxPosition + ManticoreEngine.Camera.LocationF;
                mDialogBox.Update(gameTime);
            }

            // Drawn on the HUD layer, the topmost layer, so it shows over any
            // screen.
            if (mConnectControllerText.EnableDrawing)
                ManticoreEngine.Renderer.DisplayList.AddObject(mConnectControllerText, Manticore.Graphics.DisplayList.Layer.HUD);
        }

        #region Properties

        public HUDManager.HUDMode Mode
        {
            get { return mMode; }
        }

        public bool HUDVisible
        {
            get { return mHUDVisible; }
            set { mHUDVisible = value; }
        }

        public BaseHUD CurrentHUD
        {
            get { return mHUD; }
        }

        public bool ControllerDisconnectedTextVisible
        {
            get { return mConnectControllerText.EnableDrawing; }
            set { this.mConnectControllerText.EnableDrawing = value; }
        }

        #endregion
    }
}
