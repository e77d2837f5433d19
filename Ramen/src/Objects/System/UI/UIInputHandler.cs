/*
 * Turns one gamepad state per call into focus moves and button actions for a single UIWindow.
 * HandleInput compares the state with the owner's PreviousState, so d-pad, A and B act once per
 * press, while the left thumbstick past half deflection repeats whenever the owner's
 * CanRepeatInput allows; each action then calls the owner's ResetInputDelay. Focus moves walk the
 * owner's Controls list from the focused control's index in fixed steps, skipping controls that
 * refuse focus and clamping at the list ends. OK goes to the focused button and Cancel to the
 * owner.
 */
#region Using Directives

using System;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Manticore;


#endregion


namespace Ramen.Objects.System.UI
{
    /// <summary>
    /// Handles input in the UIWindow and makes sure the UIWindow remains an overall controller.
    /// </summary>
    public class UIInputHandler
    {
        #region Fields
        /// <summary>
        /// The owner supplies Controls, FocusedControl, PreviousState and the repeat delay; this
        /// class keeps no input state of its own.
        /// </summary>
        private UIWindow mOwner;

        /// <summary>
        /// Step sizes through Controls for left/right and up/down; they are copied from the owner
        /// once in the constructor, so later changes on the owner are not seen.
        /// </summary>
        private int mLeftRightMoveAmount = 1;
        private int mUpDownMoveAmount = 1;
        /// <summary>
        /// When false, HandleInput ignores up and down entirely.
        /// </summary>
        private bool mMoveUpDown = true;
        #endregion

        #region Constructor

        /// <summary>
        /// Create an instance of an input handler for the owner. 
        /// </summary>
        /// <param name="owner">The UI window instance to handle input for.</param>
        private UIInputHandler(UIWindow owner)
        {
            mOwner = owner;

            // get amount to skip moving up/down or left/right
            mLeftRightMoveAmount = owner.ControlSwitchRateLR;
            mUpDownMoveAmount = owner.ControlSwitchRateUD;
            mMoveUpDown = owner.UpDownInputAccepted;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Creates a UIInputHandler instance. 
        /// </summary>
        /// <param name="owner">The UI window instance to handle input for.</param>
        /// <returns>A new UIInputHandler instance..</returns>
        public static UIInputHandler Instance(UIWindow owner)
        {
            // Each call builds a new handler; no instance is shared between windows.
            return new UIInputHandler(owner);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Handles the controls in the UIWindow mOwner.
        /// </summary>
        /// <param name="state">Input to handle.</param>
        public void HandleInput(GamePadState state)
        {

            #region Directional Input
            
            #region Check Right
            
            // check analog stick or d-pad, the d-pad only acts when its state has changed
            if (state.DPad.Right == ButtonState.Pressed && mOwner.PreviousState.DPad.Right == ButtonState.Released 
                    || (state.ThumbSticks.Left.X > 0.5f && mOwner.CanRepeatInput))
            {
                // advance control focused to the next control to the right from current focus
                PressedRight();
                // The directions form an else-if chain, so at most one focus move happens per
                // call, checked in the order right, left, up, down. Resetting the delay afterwards
                // holds back stick repeats until CanRepeatInput is true again.
                mOwner.ResetInputDelay();

            }
            #endregion

            #region Check Left
            else if (state.DPad.Left == ButtonState.Pressed &&
                mOwner.PreviousState.DPad.Left == ButtonState.Released
                || (state.ThumbSticks.Left.X < -0.5f
                       && mOwner.CanRepeatInput))
            {
                // advance control focused to the next control to the left from current focus
                PressedLeft();
                // Because && binds tighter than ||, a fresh d-pad press moves focus even while
                // CanRepeatInput is false; only the stick test needs it.
                mOwner.ResetInputDelay();
            }
            #endregion

            #region check Up
            else if (mMoveUpDown && ((state.DPad.Up == ButtonState.Pressed &&
                mOwner.PreviousState.DPad.Up == ButtonState.Released) 
                || (state.ThumbSticks.Left.Y > 0.5f && mOwner.CanRepeatInput)))
            {
                // advance control focused to the next control above the current focus
                PressedUp();
                // Up and down are also gated by mMoveUpDown, taken from the owner's
                // UpDownInputAccepted.
                mOwner.ResetInputDelay();
            }
            #endregion

            #region check Down
            else if (mMoveUpDown && ((state.DPad.Down == ButtonState.Pressed &&
                mOwner.PreviousState.DPad.Down == ButtonState.Released)
                || (state.ThumbSticks.Left.Y < -0.5f && mOwner.CanRepeatInput)))
            {
                // advance control focused to the next control below the current focus
                PressedDown();
                mOwner.ResetInputDelay();
            } 
            #endregion

            #endregion

            #region OK
            // OK is checked after and independently of the directions, so one call can move focus
            // and then press the newly focused button. Unlike the d-pad, A needs both a fresh
            // press and CanRepeatInput.
            if (state.Buttons.A == ButtonState.Pressed && mOwner.PreviousState.Buttons.A == ButtonState.Released
                && mOwner.CanRepeatInput)
            {
                PressedOK();
                mOwner.ResetInputDelay();
            }
            #endregion

            #region Cancel
            if (state.Buttons.B == ButtonState.Pressed)
            {
                if (mOwner.PreviousState.Buttons.B == ButtonState.Released
                    && mOwner.CanRepeatInput)
                {
                    // Cancel goes to the owner's PressedCancel, not to the PressedCancel in this
                    // class.
                    mOwner.PressedCancel();
                    mOwner.ResetInputDelay();
                }
            }
            #endregion

        }

        /// <summary>
        /// Steps forward by mUpDownMoveAmount to the next control that accepts focus. With 6
        /// controls, focus at 1 and step 2, index 3 is tried and then 5; if neither accepts focus
        /// the index reaches 7 and is clamped to 5, the last control. When the first step would
        /// leave the list, focus is set again on the current control. The change sound plays only
        /// when a focusable control is found.
        /// </summary>
        private void PressedDown()
        {
            if (mOwner.Controls.Count > 0)
            {
                int i = 0;
                // When the focused control is not in Controls this is Controls.Count; here that
                // skips the walk and the clamp focuses the last control, while PressedUp walks
                // backward from Controls.Count.
                i = GetIndexOfCurrentControl(i);

                if (i + 1 < mOwner.Controls.Count && i + mUpDownMoveAmount < mOwner.Controls.Count)
                {
                    i += mUpDownMoveAmount;
                    while (i < mOwner.Controls.Count)
                    {
                        if (mOwner.Controls[i].AcceptsFocus)
                        {
                            ManticoreEngine.Sound.PlaySound("SelectionChange2");
                            break;
                        }
                        i += mUpDownMoveAmount;
                    }
                }

                if (i >= mOwner.Controls.Count)
                {
                    i = mOwner.Controls.Count - 1;
                }

                mOwner.SetFocus(mOwner.Controls[i].Name);
            }
        }

        /// <summary>
        /// Mirror of PressedDown, walking backward and clamping at 0. With focus at 4 and step 3,
        /// index 1 is tried; if it refuses focus the index becomes -2 and is clamped to 0.
        /// </summary>
        private void PressedUp()
        {
            if (mOwner.Controls.Count > 0)
            {
                int i = 0;
                i = GetIndexOfCurrentControl(i);

                if (i - 1 >= 0 && i - mUpDownMoveAmount >= 0)
                {
                    i -= mUpDownMoveAmount;
                    while (i >= 0)
                    {
                        if (mOwner.Controls[i].AcceptsFocus)
                        {
                            ManticoreEngine.Sound.PlaySound("SelectionChange2");
                            break;
                        }
                        i -= mUpDownMoveAmount;
                    }
                }

                if (i < 0)
                {
                    i = 0;
                }

                mOwner.SetFocus(mOwner.Controls[i].Name);
            }
        }

        /// <summary>
        /// A focused FillBarControl takes left itself, so focus stays put. Otherwise only i - 1
        /// &gt;= 0 is checked before stepping, so a step larger than the index lands on 0: focus 1
        /// with step 3 gives -2, clamped to 0. The sound plays whenever a step is attempted, even
        /// when the walk ends by clamping.
        /// </summary>
        public void PressedLeft()
        {
            if (mOwner.FocusedControl is FillBarControl)
            {
                mOwner.FocusedControl.PressedLeft();
            }
            else if (mOwner.Controls.Count > 0)
            {
                    int i = 0;
                    i = GetIndexOfCurrentControl(i);

                    if (i - 1 >= 0)
                    {
                        i -= mLeftRightMoveAmount;
                        while (i >= 0)
                        {
                            if (mOwner.Controls[i].AcceptsFocus)
                            {
                                break;
                            }
                            i -= mLeftRightMoveAmount;
                        }
                        ManticoreEngine.Sound.PlaySound("SelectionChange2");
                    }


                    if (i < 0)
                    {
                        i = 0;
                    }

                    mOwner.SetFocus(mOwner.Controls[i].Name);
            }
        }

        /// <summary>
        /// Mirror of PressedLeft for rightward moves: a FillBarControl takes right itself;
        /// otherwise the walk runs past the end and is clamped to the last control.
        /// </summary>
        public void PressedRight()
        {
            if (mOwner.FocusedControl is FillBarControl)
            {
                mOwner.FocusedControl.PressedRight();
            }
            else if (mOwner.Controls.Count > 0)
            {
                    int i = 0;
                    i = GetIndexOfCurrentControl(i);

                    if (i + 1 < mOwner.Controls.Count)
                    {
                        i += mLeftRightMoveAmount;
                        while (i < mOwner.Controls.Count)
                        {
                            if (mOwner.Controls[i].AcceptsFocus)
                            {
                                break;
                            }
                            i += mLeftRightMoveAmount;
                        }
                        ManticoreEngine.Sound.PlaySound("SelectionChange2");
                    }

                    if (i >= mOwner.Controls.Count)
                    {
                        i = mOwner.Controls.Count - 1;
                    }

                    mOwner.SetFocus(mOwner.Controls[i].Name);
                
            }
        }

        /// <summary>
        /// Called when the OK button is pressed.
        /// </summary>
        public void PressedOK()
        {
            // Only a focused UIButton reacts; any other focused control, or none, ignores OK. The
            // click sound plays before the button's work runs.
            if (mOwner.FocusedControl is UIButton)
            {
                ManticoreEngine.Sound.PlaySound("SelectionClicked");
                (mOwner.FocusedControl as UIButton).DoPressedWork();
            }
        }

        /// <summary>
        /// Called when the user hits the Cancel button.
        /// </summary>
        public void PressedCancel()
        {
            // Same rule as PressedOK, but calls the button's cancel handler.
            if (mOwner.FocusedControl is UIButton)
            {
                ManticoreEngine.Sound.PlaySound("SelectionClicked");
                (mOwner.FocusedControl as UIButton).DoPressedCancel();
            }
        }
        #endregion



        #region Private Methods

        /// <summary>
        /// The incoming i is overwritten. The result is 0 when nothing has focus, otherwise the
        /// first index whose control equals FocusedControl under ==, or Controls.Count when it is
        /// not listed.
        /// </summary>
        private int GetIndexOfCurrentControl(int i)
        {
            if (mOwner.FocusedControl == null)
            {
                return 0;
            }
            else
            {
                i = 0;
                for (; i < mOwner.Controls.Count; i++)
                {
                    if (mOwner.Controls[i] == mOwner.FocusedControl)
                    {
                        break;
                    }
                }
            }


            return i;
        }
        #endregion
    }
}
