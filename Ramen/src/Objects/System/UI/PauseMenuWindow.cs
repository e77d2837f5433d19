/*
 * Pause window with Retry, Play and Back buttons, a header and a controls legend, which ignores
 * input for a short time after it opens. Update accumulates the window's lifetime, and HandleInput
 * passes gamepad state to the input handler only once that lifetime exceeds 300 ms. Left, right
 * and OK presses go to the handler before the base class.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Level;
using Ramen.Objects.System.UI.ElementFactory;

namespace Ramen.Objects.System.UI
{
    public class PauseMenuWindow : UIWindow
    {
        protected UITextArea mHeader;
        private UIInputHandler mHandler;
        private GameControlsLegend mControlsLegend;

        protected string mHeaderName = "PauseHeader";
        protected string mHeaderText = "GAME PAUSED";

        private TimeSpan mStartupCoolDown = TimeSpan.FromMilliseconds(300);
        private TimeSpan mWindowLifeTime = TimeSpan.Zero;

        public PauseMenuWindow(string name, Rectangle bounds)
            : base(name, bounds)
        {
            // Up and down input is switched off, since all three buttons sit on one row.
            UpDownInputAccepted = false;
            mHandler = UIInputHandler.Instance(this);
        }

        /*
         * This method builds the window given an entity stub.
         */
        public override void Initialize(EntityStubXML stub)
        {
            base.Initialize(stub);

            // These bounds override the factory defaults: Retry stays at 490, but Play moves from
            // 690 to 590 and Back from 590 to 690.
            Rectangle retryBounds = new Rectangle(490, 365, 0, 0);
            UIButton retryButton = ButtonFactory.Instance.CreateButton(ButtonFactory.ButtonTypes.Retry, this, retryBounds);
            Controls.Add(retryButton);

            Rectangle playBounds = new Rectangle(590, 365, 0, 0);
            UIButton playButton = ButtonFactory.Instance.CreateButton(ButtonFactory.ButtonTypes.Play, this, playBounds);
            Controls.Add(playButton);

            Rectangle backBounds = new Rectangle(690, 365, 0, 0);
            UIButton backButton = ButtonFactory.Instance.CreateButton(ButtonFactory.ButtonTypes.Back, this, backBounds);
            Controls.Add(backButton);

            mHeader = HeaderFactory.Instance.CreateHeader(HeaderFactory.HeaderTypes.Pause, this);

            mControlsLegend = new GameControlsLegend(this);

            Controls.Add(mHeader);
            Controls.Add(mControlsLegend);

            // "Retry" matches the name the factory gives the Retry button, so that button gets the
            // initial focus.
            SetFocus(ButtonFactory.ButtonTypes.Retry.ToString());
        }

        /*
         * a single left input is passed onto the focused object of the UI.
         */
        public override void PressedLeft()
        {
            mHandler.PressedLeft();
            base.PressedLeft();
        }

        public override void HandleInput(GamePadState state)
        {
            // The cooldown keeps a press still held when the window opens from acting at once; at
            // about 16.7 ms per frame it clears after roughly 18 frames.
            if (mWindowLifeTime > mStartupCoolDown)
            {
                mHandler.HandleInput(state);
                // PreviousState is updated only when input is handled, so during the cooldown it
                // keeps its earlier value.
                this.PreviousState = state;
            }
        }

        /*
         * a single right input is passed onto the focused object of the UI.
         */
        public override void PressedRight()
        {
            mHandler.PressedRight();
            base.PressedRight();
        }

        /*
         * a single ok input is passed onto the focused object of the UI.
         */
        public override void PressedOK()
        {
            mHandler.PressedOK();
            base.PressedOK();
        }

        /*
         * Update everything.
         */
        public override void Update(GameTime gameTime)
        {
            // The lifetime is added before base.Update, so the cooldown already counts this
            // frame's elapsed time.
            mWindowLifeTime += gameTime.ElapsedGameTime;
            base.Update(gameTime);
        }


    }
}
