/*
 * Serves as the base for HUD controls: an entity drawn on the HUD layer outside partition culling,
 * with a parent control, bounds, visibility and focus flags, and empty handlers for directional,
 * OK and cancel input that subclasses override.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;
using Manticore.Level;
using Manticore.Objects;
using Manticore.Physics;

namespace Ramen.Objects.System.UI
{
    public class UIControl : BaseEntity
    {
        protected UIControl         mParentControl;
        protected Rectangle         mBounds;

        protected bool              mVisible;
        protected bool              mAcceptsFocus;
        protected bool              mHasFocus;

        #region Initialization

        public UIControl(string name, UIControl parent)
            : base(name)
        {
            // The parent may be null for a control without a parent; nothing here dereferences it.
            mParentControl          = parent;

            mTargetRenderLayer      = Layer.HUD;
            mIgnorePartitionCulling = true;

            mVisible                = true;
            // Controls start visible and unfocusable; a subclass enables focus by setting the
            // protected field, since this property has no setter.
            mAcceptsFocus           = false;
            mHasFocus               = false;
        }

        #endregion

        public virtual void PressedDown()   { }
        public virtual void PressedUp()     { }
        public virtual void PressedLeft()   { }
        public virtual void PressedRight()  { }
        public virtual void PressedOK()     { }
        public virtual void PressedCancel() { }

        #region Accessors

        public bool AcceptsFocus
        {
            get { return mAcceptsFocus; }
        }

        public bool HasFocus
        {
            get { return mHasFocus; }
            set { mHasFocus = value; }
        }

        public Rectangle Bounds
        {
            set { mBounds = value; }
            get { return mBounds; }
        }

        public bool ControlVisible 
        { 
            set { mVisible = value; }
            get { return mVisible; }
        }

        #endregion
    }
}
