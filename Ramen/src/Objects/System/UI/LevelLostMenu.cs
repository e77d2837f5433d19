/*
 * Pause menu for a lost level: it replaces the focused window with a full-screen LevelLostWindow,
 * gives it focus and sets mCanExitMenu to false.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Manticore;
using Manticore.Objects.System;
using Manticore.Level;
using Manticore.Graphics;


namespace Ramen.Objects.System.UI
{
    public class LevelLostMenu : PauseMenu
    {
        #region Overrides

        public override void Initialize()
        {
            base.Initialize();

            // Create the new frame content
            mCurrentlyFocusedWindow = new LevelLostWindow("LevelLostGameMenu", new Rectangle(0, 0, Globals.ScreenWidth_HD, Globals.ScreenHeight_HD));
            mCurrentlyFocusedWindow.Position = new Vector2(0, 0);


            // Set the focus to it
            mCurrentlyFocusedWindow.SetFocus();
            mCanExitMenu = false;
        }

        #endregion
    }
}
