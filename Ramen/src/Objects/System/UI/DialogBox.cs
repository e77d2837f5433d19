/*
 * Shows a paged, typed-out dialog over a frozen copy of the scene. ShowDialog stores the pages,
 * snapshots the HUD-less frame and partly pauses the game, then starts a fade. Update drives a
 * None, Intro, Displaying, Outro state machine and reveals the current page one character per
 * TypeOutSpeed milliseconds. A turns pages through NextPage, B closes, and CloseDialog fades out
 * and restores rendering and normal execution. Outro either returns to None and hands input back,
 * or fades the box in again when ShowDialog arrived mid-dialog.
 */
using System.Linq;

using Manticore;
using Manticore.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Manticore.Objects;

namespace Ramen.Objects.System.UI
{
    /// <summary>
    /// Paged dialog that freezes the game behind it: A turns the page (closing after the last
    /// page), B closes at once.
    /// </summary>
    public class DialogBox : UIWindow
    {
        private const int TypeOutSpeed = 32; // ms per char
    
        string[] mTextPages;
        int mCurrentPage;

        /// <summary>
        /// In None the box is hidden and Update does nothing; Intro waits for the fade-in to reach
        /// MaxAlpha; Displaying types text and reads input; Outro waits for alpha to reach 0.
        /// </summary>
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
        /// Number of characters of mTargetText shown so far, from 0 up to its Length; it doubles as
        /// the Substring length.
        /// </summary>
        private int mCurrentMaxIndex;
        
        /// <summary>
        /// Set when ShowDialog arrives during Displaying or Outro, so Outro fades the box back in
        /// instead of ending.
        /// </summary>
        private bool mTextQueued;
        /// <summary>
        /// Armed only on a frame where A is released and the page is finished, and spent on the
        /// next A press, so holding A turns at most one page.
        /// </summary>
        private bool mCanTurnPage;
        
        private int mDelayBetweenChars;
        private int mDelayLeft;
        
        private bool mTypeOutChanged;

        private UITextArea mTxtSpeaker;
        private UITextArea mTxtDialog;

        private SimpleTextureEntity mBG;
        /// <summary>
        /// True from InitiateBgFreeze until UnfreezeEverything; while true the snapshot is queued
        /// for drawing each frame.
        /// </summary>
        private bool mContinueWithUpdate = false;

        /// <summary>
        /// Not reassigned in this class, so the freeze, snapshot and unfreeze steps run on every
        /// dialog.
        /// </summary>
        private bool freezeOnDialog = true;

        public DialogBox(Rectangle bounds)
            : base("dialog", bounds)
        {
            mTxtSpeaker = new UITextArea("speaker", string.Empty, UITextArea.Role.SubHeader, new Rectangle(100, 32, 200, 32), this);
            mTxtDialog = new UITextArea("text", string.Empty, UITextArea.Role.Standard, new Rectangle(132, 70, 600, 100), this);
            mControls.Add(mTxtSpeaker);
            mControls.Add(mTxtDialog);
        }

        public override void InitializeWindow()
        {
            base.InitializeWindow();

            mDelayLeft = 0;
            mDelayBetweenChars = DialogBox.TypeOutSpeed;
            mTypeOutChanged = true;
            
            mTextPages = null;
            mCurrentPage = 0;
            
            mTextQueued = false;
            mWinState = WindowState.None;
        }

        public void ShowDialog(string speaker, string[] pages)
        {
            // An empty array is ignored. Null pages would throw here.
            if (pages.Length > 0)
            {
                // Runs before the state switch, so every non-empty call takes a fresh snapshot and
                // pauses the game, even when a dialog is already showing.
                InitiateBgFreeze();
                mTextPages = pages;
                
                mTxtSpeaker.LabelText = speaker;
                mTxtDialog.LabelText = string.Empty;
                
                mTargetText = mTextPages[0];

                mCurrentPage = 0;
                
                mTypeOutChanged = true;
                mCurrentMaxIndex = 0;
                
                // Intro has no case: the fade-in goes on and the new first page, already in
                // mTargetText, is typed once Displaying begins.
                switch (mWinState)
                {
                    case WindowState.Displaying:
                        // The new pages are kept, the old box fades out, and Outro sends it back
                        // to Intro to fade the new text in.
                        mTextQueued = true;
                        mWinState = WindowState.Outro;
                        Sprite.FadeOut(3.5f);
                        break;
                    case WindowState.Outro:
                        mTextQueued = true;
                        break;
                    case WindowState.None:
                        mWinState = WindowState.Intro;
                        Sprite.Alpha = 0;
                        Sprite.MaxAlpha = .85f;
                        Sprite.FadeIn(3.5f);
                        break;
                }
            }
        }

        /// <summary>
        /// Accepted in any state; the labels are cleared at once, while the fade-out finishes later
        /// in Update's Outro case.
        /// </summary>
        public void CloseDialog()
        {
            mWinState = WindowState.Outro;
            Sprite.FadeOut(3.5f);
            mTxtDialog.LabelText = string.Empty;
            mTxtSpeaker.LabelText = string.Empty;
            UnfreezeEverything();
        }
        
        private void UpdateFrozenBg() 
        {
            // The frozen snapshot is drawn at the camera location each frame so it fills the view
            // while the game is partly paused.
            if (freezeOnDialog && mContinueWithUpdate)
            {
                mBG.Position = ManticoreEngine.Camera.LocationF;
                ManticoreEngine.Renderer.DisplayList.AddObject(mBG, DisplayList.Layer.FG0);
            }
        }

        private void InitiateBgFreeze() {
            if (freezeOnDialog)
            {
                mBG = new SimpleTextureEntity();
                // Captures the last frame without HUD as a texture, then stops updating the render
                // target, so the snapshot stands in for the paused scene.
                mBG.SetTexture(ManticoreEngine.Renderer.FrameBufferNoHUD);
                mContinueWithUpdate = true;
                ManticoreEngine.Renderer.DoRenderTheTarget = false;
                ManticoreEngine.Renderer.DoNotUpdateRenderTarget = true;
                Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Paused_Partial;
            }
        }

        private void UnfreezeEverything()
        {
            if (freezeOnDialog)
            {
                // Undoes InitiateBgFreeze by putting the HUD back, resuming normal execution and
                // restoring rendering.
                Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
                Globals.GameModeMgr.CurrentMode.ExecMode = GameMode.ExecutionMode.Normal;
                ManticoreEngine.Renderer.SetFrameDeferral();
                mContinueWithUpdate = false;
            }
        }

        public void NextPage()
        {
            if (mWinState == WindowState.Displaying)
            {
                // On the last page A closes the dialog instead; with three pages, indexes 0 and 1
                // advance and index 2 closes.
                if (mCurrentPage < mTextPages.Length - 1)
                {
                    mCurrentPage++;
                    mTypeOutChanged = true;
                    mCurrentMaxIndex = 0;
                    mTargetText = mTextPages[mCurrentPage];
                    mTxtDialog.LabelText = string.Empty;
                }
                else
                    CloseDialog();
            }
        }
        /// <summary>
        /// Stops at page 0 without wrapping, and like NextPage it ignores calls outside Displaying.
        /// </summary>
        public void PreviousPage()
        {
            if (mWinState == WindowState.Displaying)
            {
                if (mCurrentPage > 0)
                {
                    mCurrentPage--;
                    mTypeOutChanged = true;
                    mCurrentMaxIndex = 0;
                    mTargetText = mTextPages[mCurrentPage];
                    mTxtDialog.LabelText = string.Empty;
                }
            }
        }
        private void HandleInput()
        {
            VirtualController controller = GameSession.Instance().GetPrimarySession().Controller;

            if (controller.State.Pressed_B)
                CloseDialog();
        }
        

        /// <summary>
        /// In None the whole method is skipped, including base.Update and the snapshot draw.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (mWinState != WindowState.None)
            {
                // After CloseDialog clears mContinueWithUpdate the snapshot is no longer drawn,
                // although Outro keeps running until alpha reaches 0.
                UpdateFrozenBg();

                // Stop Player from progressing past dialog
                if (GameSession.Instance().GetPrimarySession().Controller.State.Pressed_A && mCanTurnPage)
                {
                    // This check runs before the state switch, so a press during Intro or Outro
                    // also spends the flag even though NextPage ignores it there.
                    mCanTurnPage = false;
                    NextPage();
                }
                else if (!GameSession.Instance().GetPrimarySession().Controller.State.Pressed_A && IsPageFinished)
                {
                    mCanTurnPage = true;
                }
                
                switch (mWinState)
                {
                    case WindowState.Intro:
                        if (Sprite.Alpha == Sprite.MaxAlpha)
                            mWinState = WindowState.Displaying;
                        break;
                    case WindowState.Displaying:
                        // B is read only while Displaying, so it cannot cut the fade-in or
                        // fade-out short.
                        HandleInput();

                        // This is the hacky type out logic.	
                        if (mCurrentMaxIndex <= (mTargetText.Length - 1))
                        {
                            // Milliseconds is only the millisecond part of the TimeSpan, 0 to 999,
                            // and at most one character is added per frame, so a slow frame does
                            // not catch up. At 16 ms frames the delay reaches 32 every second
                            // frame, so a 2-character page shows "H" after two frames and "Hi"
                            // after four.
                            mDelayLeft += gameTime.ElapsedGameTime.Milliseconds;

                            if (mDelayLeft >= mDelayBetweenChars)
                            {
                                // mDelayLeft is not cleared when the page changes, so time left
                                // over from one page counts toward the first character of the
                                // next.
                                mDelayLeft -= mDelayBetweenChars;

                                ++mCurrentMaxIndex;
                                mTypeOutChanged = true;
                            }

                        }

                        if (mTypeOutChanged)
                        {
                            // For an empty page the index stays 0 and the label stays empty, and
                            // IsPageFinished is already true since 0 >= -1.
                            mTxtDialog.LabelText = mTargetText.Substring(0, mCurrentMaxIndex);
                            mTypeOutChanged = false;
                        }
                        

                        break;
                    case WindowState.Outro:
                        if (mSprite.Alpha == 0)
                        {
                            // Input is given back only when no dialog is queued; a queued one
                            // fades in again instead.
                            if (!mTextQueued)
                            {
                                mWinState = WindowState.None;
                                GameSession.Instance().GetPrimarySession().Player.EnableInput = true;
                            }
                            else
                            {
                                mTextQueued = false;
                                mWinState = WindowState.Intro;
                                Sprite.FadeIn(3.5f);
                            }
                        }
                        break;

                }

                base.Update(gameTime);
            }
        }

        public bool IsDialogActive
        {
            get { return (mWinState != WindowState.None); }
        }

        public bool IsPageFinished
        {
            // Counts as finished one character early, so A can turn the page while the last
            // character is still being typed.
            get { return (mCurrentMaxIndex >= mTargetText.Length - 1); }
        }

        public bool IsDialogFinished
        {
            // Only meaningful after ShowDialog has set mTextPages and mTargetText; before that
            // both are unset.
            get { return (IsPageFinished && (mCurrentPage == mTextPages.Length - 1)); }
        }
    }
}
