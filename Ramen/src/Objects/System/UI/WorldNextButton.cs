/*
 * A Next button that, when pressed inside a UIWorldList, advances that list by one page unless it
 * is already on the last one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Manticore;
using Manticore.Graphics;
using Manticore.Objects;
using Manticore.Physics;
using Manticore.Objects.System;
using Ramen.Objects.System.UI.ElementFactory;

namespace Ramen.Objects.System.UI
{
    public class WorldNextButton : UIButton
    {
        public WorldNextButton(string name, UIControl parent)
            : base(name, parent)
        {
            Sprite.PlayAnimation(((ButtonFactory.ButtonTypes.Next)).ToString());
            this.IgnorePartitionSystem = true;
            mSelectedHighlight.IgnorePartitionSystem = true;
        }

        public override void DoPressedWork()
        {
            if (mParentControl is UIWorldList)
            {
                UIWorldList w = mParentControl as UIWorldList;
                int newPage = w.CurrentPage + 1;
                // With CurrentPage 2 and NumScrollPages 3, newPage is 3, which fails this check,
                // so the page stays.
                if (newPage < w.NumScrollPages)
                {
                    w.CurrentPage = newPage;
                    w.ForceUpdate();
                }
            }    
            // The base press handling runs whether or not the page changed.
            base.DoPressedWork();
        }
    }
}
