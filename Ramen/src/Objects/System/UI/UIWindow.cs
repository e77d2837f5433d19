/*
 * A HUD window that owns a list of child controls, tracks which one has focus, and turns gamepad
 * input into up, down, OK and cancel presses. Its sprite comes from a cloned "UI_set_a" entity
 * stub and is stretched to the window bounds, and the background is chosen by playing an animation
 * named after a BackgroundColor value. Each Update keeps the window at a fixed offset from the
 * camera, counts down the input delay, adds the window to the HUD display layer, and places each
 * child at the window position plus the child's Bounds offset. Subclasses override the press
 * methods and HandleInput.
 */
using System;
using System.Collections.Generic;
using Manticore;
using Manticore.Level;
using Manticore.Objects;
using static Manticore.Graphics.DisplayList;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace   Ramen.Objects.System.UI
{
    public class UIWindow : UIControl
    {
        // The Element Entity
        const string UIElementEntityName = "UI_set_a";
        /// <summary>
        /// Milliseconds that must pass after an accepted press before repeatable input is taken
        /// again; InitializeWindow also sets it so a new screen ignores input for a moment.
        /// </summary>
        const int InputDelay = 180;
       

        public enum BackgroundColor
        {
            DirtyBrown,
            Gray,
            BloodRed,
            CoolBlue,
            GrassGreen,
            WickedPurple,
            White,
            Black,
            None
        }
        /// <summary>
        /// Each child's Bounds X and Y are offsets from the window's top-left, not screen
        /// positions.
        /// </summary>
        protected List<UIControl> mControls;
        protected UIControl mFocusedControl;
        protected GamePadState mPreviousState;
        protected int mInputRepeatDelay;
        protected int mControlSwitchRateLR;
        /// <summary>
        /// Exposed for subclasses through properties; the two switch rates are not read anywhere in
        /// this class.
        /// </summary>
        protected int mControlSwitchRateUD;
        protected bool mUpDownInputAccepted;



        /// <summary>
        /// The window's top-left relative to the camera, taken from the constructor bounds.
        /// </summary>
        protected Vector2 mInitialPos = Vector2.Zero;

        public UIWindow(string name, Rectangle bounds)
            : base(name, null)
        {
            mInitialPos = new Vector2(bounds.Left, bounds.Top);
            mBounds = bounds;
            mHasFocus = false;
            mFocusedControl = null;
            mInputRepeatDelay = 0;
            mControls = new List<UIControl>();

            EntityStubXML stub = ManticoreEngine.ETL.Find(UIElementEntityName).Clone();
           
            
            Initialize(stub);

            CreateSprite(stub.AnimationList);

            SetBackground(BackgroundColor.Black);


            // The custom sprite size is copied from mBounds again on every Update, so later
            // changes to the bounds resize the sprite.
            mUseCustomSpriteSize = true;

            this.mOverrideSpriteWidth = mBounds.Width;
            this.mOverrideSpriteHeight = mBounds.Height;
            this.Sprite.Alpha = 0.85f;

            mControlSwitchRateLR = 1;
            mControlSwitchRateUD = 1;

            mUpDownInputAccepted = true;
            // A default state with every button released, so the first HandleInput treats any
            // pressed button as newly pressed.
            mPreviousState = new GamePadState();
        }

        public virtual void InitializeWindow()
        { 
            // Let the start screen last a bit before accepting input   
            mInputRepeatDelay = InputDelay;
        }

        public List<UIControl> Controls
        {
          get { return this.mControls; }
          set { this.mControls = value; }
        }

        public int ControlSwitchRateUD
        {
           get { return mControlSwitchRateUD; }
           set { mControlSwitchRateUD = value; }
        }

        public int ControlSwitchRateLR
        {
            get { return mControlSwitchRateLR; }
            set { mControlSwitchRateLR = value; }
        }

        public UIControl FocusedControl
        {
           get { return mFocusedControl; }
           set { mFocusedControl = value; }
        }

        public bool UpDownInputAccepted
        {
            get { return mUpDownInputAccepted; }
            set { mUpDownInputAccepted = value; }
        }


        public void SetBackground(BackgroundColor color)
        {
            // The animation name is the enum member's name, e.g. BackgroundColor.Black plays
            // "Black".
            this.mSprite.PlayAnimation(color.ToString());
        }

        public GamePadState PreviousState
        {
           get { return this.mPreviousState; }
           set { this.mPreviousState = value; }
        }

        public void SetFocus()
        {
            mHasFocus = true;

            // Picks the first control that accepts focus only when none is focused yet; an
            // existing focus is kept, and a window with no focusable child keeps none.
            if (mFocusedControl == null && mControls.Count > 0)
            {
                for (int i = 0; i < mControls.Count; i++)
			    {
                    if( mControls[i].AcceptsFocus )
                    {
                        mControls[i].HasFocus = true;
                        mFocusedControl = mControls[i];
                        break;
                    }
			    }
            }
        }

        public void SetFocus(string subControlName)
        {
            // Runs the default focus pass first, then moves focus to the named control if it
            // exists and accepts focus; otherwise the focus from the first pass stays.
            SetFocus();
            UIControl ctrl = FindControl( subControlName );

            if( ctrl != null && ctrl.AcceptsFocus )
            {
                if (mFocusedControl != null)
                {
                    mFocusedControl.HasFocus = false;
                }

                mFocusedControl = ctrl;
                mFocusedControl.HasFocus = true;
            }
        }

        public UIControl FindControl(string name)
        {
            for (int i = 0; i < mControls.Count; i++)
            {
                // Names are matched exactly and the first match wins; null comes back when none
                // matches.
                if (mControls[i].Name.Equals(name))
                {
                    return mControls[i];
                }
            }
            return null;
        }

        public bool CanRepeatInput
        {
            // True only when the countdown in Update has reached exactly zero, which the clamp
            // there ensures.
            get { return mInputRepeatDelay == 0; }
        }

        public void ResetInputDelay()
        {
            mInputRepeatDelay = InputDelay;
        }

        /// <summary>
        /// D-pad up and down act only on the frame a button goes from released to pressed, while a
        /// stick tilted past 0.5 repeats whenever the delay has run out, about every 180 ms when
        /// held; down wins over up in the same frame. Every accepted press restarts the delay, so a
        /// D-pad press also holds off stick repeats.
        /// </summary>
        public virtual void HandleInput(GamePadState state)
        {
            //Deal with input stuff
            if ( (state.DPad.Down == ButtonState.Pressed && mPreviousState.DPad.Down == ButtonState.Released) || (state.ThumbSticks.Left.Y < -0.5 && CanRepeatInput) )
            {
                PressedDown();
                ResetInputDelay();
            }
            else if ((state.DPad.Up == ButtonState.Pressed && mPreviousState.DPad.Up == ButtonState.Released) || (state.ThumbSticks.Left.Y > 0.5 && CanRepeatInput) )
            {
                PressedUp();
                ResetInputDelay();
            }

            //Buttons
            if (state.Buttons.A == ButtonState.Pressed && mPreviousState.Buttons.A == ButtonState.Released && CanRepeatInput)
            {
                // A and B both need a fresh press and an expired delay; B is checked only when the
                // A condition fails.
                PressedOK();
                ResetInputDelay();
            }
            else if (state.Buttons.B == ButtonState.Pressed)
            {
                if (this.mPreviousState.Buttons.B == ButtonState.Released && CanRepeatInput)
                {
                    PressedCancel();
                    ResetInputDelay();
                }
            }

            // Saved last so the next call compares against this frame's buttons.
            mPreviousState = state;
        }

        public override void Update(GameTime gameTime)
        {

            // Size and camera-relative position are refreshed each frame, so the window keeps the
            // same spot on screen while the camera moves.
            mOverrideSpriteWidth = mBounds.Width;
            mOverrideSpriteHeight = mBounds.Height;

            // update my position to be where the camera is
            Position = new Vector2(mInitialPos.X + ManticoreEngine.Camera.Location.X, mInitialPos.Y + ManticoreEngine.Camera.Location.Y);


            
            
           
            if (mInputRepeatDelay > 0)
            {
                // Example: from 180 at about 16 ms per frame the delay goes 164, 148, ... 4, and
                // on the twelfth frame it would be -12 and is clamped to zero.
                mInputRepeatDelay -= gameTime.ElapsedGameTime.Milliseconds;

                if (mInputRepeatDelay < 0)
                {
                    mInputRepeatDelay = 0;
                }
            }

            base.Update(gameTime);
            ManticoreEngine.Renderer.DisplayList.AddObject(this, Layer.HUD);

            for (int i = 0; i < mControls.Count; i++)
            {
                // Children are moved before their own Update, so they use this frame's window
                // position.
                mControls[i].X = this.X + mControls[i].Bounds.X;
                mControls[i].Y = this.Y + mControls[i].Bounds.Y;
                mControls[i].Update(gameTime);
            }
        }




    }
}
