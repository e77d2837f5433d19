/*
 * Builds the lost-level screen and gates its input. Initialize adds a header, Retry and Back
 * buttons at fixed positions, a star display created with a score of 0 and a controls legend,
 * plays the "losing" sound and focuses Retry. Input goes to a UIInputHandler obtained for this
 * window, but HandleInput passes gamepad state on only after the window has been open longer than
 * the startup cooldown, which Update measures.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Manticore;
using Manticore.Objects.System;
using Manticore.Graphics;
using Manticore.Level;

using Ramen.Objects.System.Level;

namespace Ramen.Objects.System.UI
{
    public class LevelLostWindow : UIWindow
    {
        #region Constructor and Init Code
        public LevelLostWindow(string name, Rectangle bounds)
            : base(name, bounds)
        {
            // Only left/right navigation is accepted, which matches the side-by-side buttons
            // below.
            UpDownInputAccepted = false;
            mHandler = UIInputHandler.Instance(this);
        }
        #endregion

        #region Public Methods
        public override void Initialize(EntityStubXML stub)
        {
            UITextArea header = ElementFactory.HeaderFactory.Instance.CreateHeader(ElementFactory.HeaderFactory.HeaderTypes.LevelLost, this);
            Controls.Add(header);

            // Retry at x 540 and Back at x 640 sit on the same row; their width and height are
            // left at 0 for the factory.
            Rectangle retryBounds = new Rectangle(540, 365, 0, 0);
            UIButton retry = ElementFactory.ButtonFactory.Instance.CreateButton(ElementFactory.ButtonFactory.ButtonTypes.Retry, this, retryBounds);
            Controls.Add(retry);

            Rectangle backBounds = new Rectangle(640, 365, 0, 0);
            UIButton back = ElementFactory.ButtonFactory.Instance.CreateButton(ElementFactory.ButtonFactory.ButtonTypes.Back, this, backBounds);
            Controls.Add(back);

            // Add the star score singleton
            int score = 0;

            // The star display is created only once per window, so calling Initialize again reuses
            // it.
            if (mStars == null)
            {
                mStars = ElementFactory.ScoreStars.Instance(score, this);
            }

            mControls.Add(mStars);

            mControlsLegend = new GameControlsLegend(this);
            Controls.Add(mControlsLegend);

            ManticoreEngine.Sound.PlaySound("losing");
            base.Initialize(stub);
            // Focus is set after base.Initialize, by the Retry button type's name.
            SetFocus(ElementFactory.ButtonFactory.ButtonTypes.Retry.ToString());
        }

        #endregion
        #region Input Methods
        public override void PressedLeft()
        {
            // The handler handles the press first, then the base window.
            mHandler.PressedLeft();
            base.PressedLeft();
        }

        public override void HandleInput(GamePadState state)
        {
            // During the first 300 ms the state is dropped and PreviousState is left unchanged;
            // for example, at 250 ms nothing happens, while at 316 ms the handler runs.
            if (mWindowLifeTime > mStartupCoolDown)
            {
                mHandler.HandleInput(state);
                PreviousState = state;
            }
        }

        public override void PressedRight()
        {
            mHandler.PressedRight();
            base.PressedRight();
        }

        public override void PressedOK()
        {
            mHandler.PressedOK();
            base.PressedOK();
        }
        #endregion

        public override void Update(GameTime gameTime)
        {
            // Lifetime starts at zero and grows by the elapsed game time of each update, which
            // drives the cooldown in HandleInput.
            mWindowLifeTime += gameTime.ElapsedGameTime;
            
            base.Update(gameTime);
            
        }

        #region Data Members
        private const string UIElementEntityName = "UI_set_b";
        protected ElementFactory.ScoreStars mStars;
        private UIInputHandler mHandler;
        private GameControlsLegend mControlsLegend;
        private TimeSpan mStartupCoolDown = TimeSpan.FromMilliseconds(300);
        private TimeSpan mWindowLifeTime = TimeSpan.Zero;
        #endregion
    }
}
