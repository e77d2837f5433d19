/*
 * A Back button for the world and options screens that works outside the partition system and,
 * when pressed, tells its parent screen that back was chosen.
 */
using Ramen.Objects.System.UI.ElementFactory;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

using Manticore.Objects.System;
using Ramen.Objects.System.Commands;
using Manticore;

namespace Ramen.Objects.System.UI
{
    public class LevelBackButton : UIButton
    {
        public LevelBackButton(string name, UIControl parent)
            : base(name, parent, null, "Back")
        {
            Sprite.PlayAnimation(ButtonFactory.ButtonTypes.Back.ToString());

            IgnorePartitionSystem = true;
            
            // The selection highlight carries its own flag, so it is set apart from the button's.
            mSelectedHighlight.IgnorePartitionSystem = true;
        }

        /// <summary>
        /// With an options screen parent, the notification saves settings to disk before setting
        /// the flag.
        /// </summary>
        public override void DoPressedWork()
        {
            // Any parent other than UIWorldScreen is cast to UIOptionsScreen, so a different
            // parent throws NullReferenceException.
            if (mParentControl as UIWorldScreen != null)
            {
                (mParentControl as UIWorldScreen).SetBackSelected();
            }
            else
            {
                (mParentControl as UIOptionsScreen).SetBackSelected();
            }
            base.DoPressedWork();
        }
    }
}
