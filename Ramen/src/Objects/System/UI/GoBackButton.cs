/*
 * A button drawn with the Back animation whose press returns to level select and then runs the
 * base press work.
 */
using Ramen.Objects.System.UI.ElementFactory;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.UI
{
    public class GoBackButton : UIButton
    {
        public GoBackButton(string name, UIControl parent)
            : base(name, parent)
        {
            // The animation is looked up by the enum value's name.
            Sprite.PlayAnimation(ButtonFactory.ButtonTypes.Back.ToString());
           
        }

        public override void DoPressedWork()
        {
            // Return to level select happens before the base button work.
            GoBackToLevelSelect();
            base.DoPressedWork();
        }
    }
}
