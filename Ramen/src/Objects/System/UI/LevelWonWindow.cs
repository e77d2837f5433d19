/*
 * Builds the won-level screen, records the result and gates its input. Initialize adds a header
 * and Retry, Back and Next buttons, with their bounds left to the factory. It then creates the
 * star display from Score.CalculateTotalScore, files a progress report with the star count in the
 * primary session's save data, and focuses Next. HandleInput passes gamepad state to the window's
 * UIInputHandler only after the window has been open longer than the 300 ms cooldown, which Update
 * measures.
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
    public class LevelWonWindow : UIWindow
    {
        #region Constructor and Init Code
        public LevelWonWindow(string name, Rectangle bounds)
            : base(name, bounds)
        {
            UpDownInputAccepted = false;
            mHandler = UIInputHandler.Instance(this);
        }
        #endregion

        #region Public Methods

        public override void Initialize(EntityStubXML stub)
        {
            UITextArea header = ElementFactory.HeaderFactory.Instance.CreateHeader(ElementFactory.HeaderFactory.HeaderTypes.LevelWon, this);
            Controls.Add(header);

            // A null bounds value leaves the placement of these buttons to the factory.
            UIButton retry = ElementFactory.ButtonFactory.Instance.CreateButton(ElementFactory.ButtonFactory.ButtonTypes.Retry, this, null);
            Controls.Add(retry);

            UIButton back = ElementFactory.ButtonFactory.Instance.CreateButton(ElementFactory.ButtonFactory.ButtonTypes.Back, this, null);
            Controls.Add(back);

            UIButton next = ElementFactory.ButtonFactory.Instance.CreateButton(ElementFactory.ButtonFactory.ButtonTypes.Next, this, null);
            Controls.Add(next);

            // Add the star score singleton
            int score = Score.CalculateTotalScore();

            // The star display is built only once per window, so a later Initialize keeps the
            // first score.
            if (mStars == null)
            {
                mStars = ElementFactory.ScoreStars.Instance(score, this);
            }

            mControls.Add(mStars);
            // Must run after mStars is set, because the report reads its star count; each call to
            // Initialize files a new report.
            ProgressReport();
            // Focus goes to Next, set by button type name before base.Initialize runs.
            SetFocus(ElementFactory.ButtonFactory.ButtonTypes.Next.ToString());
            base.Initialize(stub);
        }

      
        private void ProgressReport()
        {
            // The level status takes the number of stars shown, with false as its second argument.
            LevelStatus status = LevelStatus.Instance(mStars.StarCount, false);
            GameSession.Instance().GetPrimarySession().PlayerSaveData.MakeProgressReport(status);
        }
       
        #endregion
        #region Input Methods
        public override void PressedLeft()
        {
            mHandler.PressedLeft();
            base.PressedLeft();
        }

        public override void HandleInput(GamePadState state)
        {
            // Input in the first 300 ms is dropped and PreviousState is left unchanged, for
            // example a press at 200 ms.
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
            // Lifetime starts at zero and grows by each update's elapsed game time.
            mWindowLifeTime += gameTime.ElapsedGameTime;
            base.Update(gameTime);
        }

        #region Data Members
        private const string UIElementEntityName = "UI_set_b";
        protected ElementFactory.ScoreStars mStars;
        private UIInputHandler mHandler;
        private TimeSpan mStartupCoolDown = TimeSpan.FromMilliseconds(300);
        private TimeSpan mWindowLifeTime = TimeSpan.Zero;
        #endregion
    }
}
