/*
 * Button that moves its parent world list back one page and rebuilds it, leaving the page
 * unchanged at the first page.
 */
using Ramen.Objects.System.UI.ElementFactory;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.UI
{
    public class WorldBackButton : UIButton
    {
        public WorldBackButton(string name, UIControl parent)
            : base(name, parent)
        {
            Sprite.PlayAnimation(ButtonFactory.ButtonTypes.WorldBack.ToString());

            IgnorePartitionSystem = true;
            
            mSelectedHighlight.IgnorePartitionSystem = true;
        }

        public override void DoPressedWork()
        {
            if (mParentControl as UIWorldList != null)
            {
                UIWorldList wl = (mParentControl as UIWorldList);
                // From page 2 this gives 1. From page 0 it gives -1, which the check below
                // rejects, so the list stays on page 0.
                int nextPage = wl.CurrentPage - 1;
                if (nextPage >= 0)
                {
                    wl.CurrentPage = nextPage;
                    wl.ForceUpdate();
                }
            }
            base.DoPressedWork();
        }
    }
}
