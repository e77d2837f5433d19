/*
 * Shows a semi-transparent window whose text is typed out one character every 32 ms and which
 * closes itself once the display time has passed and all text is shown. ShowDialog stores the text
 * and starts a fade-in, and Update walks the window through Intro, Displaying, Outro and back to
 * None. Intro waits for the fade to reach MaxAlpha, Displaying reveals characters and checks the
 * time, and Outro waits for alpha 0. While the state is None, Update does nothing, not even the
 * base update.
 */
using Manticore;
using Manticore.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Manticore.Objects;

namespace Ramen.Objects.System.UI
{
    public class PassiveTextDialog : UIWindow
    {
        private const int TypeOutSpeed = 32; // ms per char
    
        private enum WindowState
        {
            None,
            Intro,
            Displaying,
            Outro
        };

        private WindowState mWinState;

        private string mTargetText;
    
        /// <summary>
        /// Number of characters currently shown; it runs from 0 up to mTargetText.Length.
        /// </summary>
        private int mCurrentMaxIndex;

        private int mElapsedDisplayTime;
        private int mTargetDisplayTime;

        private int mDelayBetweenChars;
        private int mDelayLeft;
        
        /// <summary>
        /// Set when mCurrentMaxIndex changes so the label is rewritten only then, not on every
        /// update.
        /// </summary>
        private bool mTypeOutChanged;

        private UITextArea mTxtDialog;
        
        public PassiveTextDialog(int displayTimeInMs, Rectangle bounds)
            : base("pdialog", bounds)
        {
            // The text area sits 24 units below the window's top and is 16 units shorter than the
            // window.
            Rectangle dialogRect = new Rectangle(0,24, bounds.Width, bounds.Height - 16);
        
            mTxtDialog = new UITextArea("text", string.Empty, UITextArea.Role.TitleLabel, dialogRect, this);
            mTxtDialog.Alignment = UITextArea.TextAlignment.Center;
            mTxtDialog.TextOriginMode = TextObject.OriginMode.Center;

            mTargetDisplayTime = displayTimeInMs;
            
            mControls.Add(mTxtDialog);
        }

        public override void InitializeWindow()
        {
            base.InitializeWindow();

            mElapsedDisplayTime = 0;
            mDelayLeft = 0;
            mDelayBetweenChars = PassiveTextDialog.TypeOutSpeed;
            mTypeOutChanged = true;
            mWinState = WindowState.None;
        }

        /// <summary>
        /// Null or empty text is ignored and changes nothing.
        /// </summary>
        public void ShowDialog(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                mTxtDialog.LabelText = string.Empty;
                
                mTargetText = text;

                mTypeOutChanged = true;
                mCurrentMaxIndex = 0;

                switch (mWinState)
                {
                    // When text is already showing, the window fades out with the new text stored;
                    // after Outro returns to None it stays hidden until ShowDialog is called
                    // again.
                    case WindowState.Displaying:
                        mWinState = WindowState.Outro;
                        Sprite.FadeOut(3.5f);
                        break;
                    case WindowState.None:
                        mWinState = WindowState.Intro;
                        // Alpha is reset to 0 and capped at 0.85, so the window fades in to a
                        // partly transparent look.
                        Sprite.Alpha = 0;
                        Sprite.MaxAlpha = 0.85f;
                        Sprite.FadeIn(3.5f);
                        break;
                }
            }
        }

        /// <summary>
        /// Can be called at any time to force the fade-out; the label is cleared immediately rather
        /// than at the end of the fade.
        /// </summary>
        public void CloseDialog()
        {
            mWinState = WindowState.Outro;
            Sprite.FadeOut(3.5f);
            mTxtDialog.LabelText = string.Empty;
        }

        public override void Update(GameTime gameTime)
        {
            if (mWinState != WindowState.None)
            {
                switch (mWinState)
                {
                    case WindowState.Intro:
                        // Displaying starts only once the fade-in has reached MaxAlpha.
                        if (Sprite.Alpha == Sprite.MaxAlpha)
                            mWinState = WindowState.Displaying;
                        break;
                    case WindowState.Displaying:
                        // This is the hacky type out logic.	
                        if (mCurrentMaxIndex <= (mTargetText.Length - 1))
                        {
                            // Time carries over between characters, and at most one character is
                            // revealed per update: a 50 ms frame reveals one and leaves 18, then a
                            // 16 ms frame brings it to 34 and reveals the next, leaving 2.
                            mDelayLeft += gameTime.ElapsedGameTime.Milliseconds;

                            if (mDelayLeft >= mDelayBetweenChars)
                            {
                                mDelayLeft -= mDelayBetweenChars;

                                ++mCurrentMaxIndex;
                                mTypeOutChanged = true;
                            }

                        }

                        if (mTypeOutChanged)
                        {
                            // On the first Displaying update the flag set by ShowDialog writes an
                            // empty string; the last reveal makes this the whole text.
                            mTxtDialog.LabelText = mTargetText.Substring(0, mCurrentMaxIndex);
                            mTypeOutChanged = false;
                        }

                        // Do Display Time Stuff
                        mElapsedDisplayTime += gameTime.ElapsedGameTime.Milliseconds;

                        // Both conditions must hold, so a short display time still waits for the
                        // full text to be typed out.
                        if (mElapsedDisplayTime >= mTargetDisplayTime && mCurrentMaxIndex >= mTargetText.Length)
                            CloseDialog();

                        break;
                    case WindowState.Outro:
                        if (mSprite.Alpha == 0)
                            mWinState = WindowState.None;
                        break;

                }

                base.Update(gameTime);
            }
        }

        /// <summary>
        /// True during Intro, Displaying and Outro, so it stays true while the window is fading
        /// out.
        /// </summary>
        public bool IsDialogActive
        {
            get { return (mWinState != WindowState.None); }
        }
    }
}
