/*
 * A Menu button for the world list that works outside the partition system and, when pressed,
 * marks back as selected on its parent.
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
    public class MenuButton : UIButton
    {
        public MenuButton(string name, UIControl parent)
            : base(name, parent, null, "Menu")
        {
            Sprite.PlayAnimation(ButtonFactory.ButtonTypes.Menu.ToString());

            IgnorePartitionSystem = true;
            
            mSelectedHighlight.IgnorePartitionSystem = true;
        }

        public override void DoPressedWork()
        {
            (mParentControl as UIWorldList).SetBackSelected();
            base.DoPressedWork();
        }
    }
}
