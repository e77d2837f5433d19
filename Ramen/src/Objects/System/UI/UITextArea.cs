/*
 * A text label control that creates its TextObject through TextFactory, with a style chosen by
 * role. While the control is visible, each Update places the text at the control's position
 * according to the alignment and adds it to the HUD layer. LabelText and TextOriginMode pass
 * straight through to that TextObject.
 */
using System;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Graphics;
using static Manticore.Graphics.DisplayList;


namespace Ramen.Objects.System.UI
{
    public class UITextArea : UIControl
    {
        #region Properties
        
        public enum TextAlignment { Left, Center, Right }
        
        public enum Role { Header, SubHeader, Standard, TitleLabel }

        TextObject mLabelText;
        TextAlignment mAlignment;


        public String LabelText
        {
            get { return mLabelText.Text; }
            set { mLabelText.Text = value; }
        }

        public TextAlignment Alignment
        {
            get { return mAlignment; }
            set { mAlignment = value; }
        }

        public TextObject.OriginMode TextOriginMode
        {
            get { return mLabelText.OriginPreset; }
            set { mLabelText.OriginPreset = value; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// The role picks the text style and colour. Header and TitleLabel both use header text,
        /// Header in the header colour and TitleLabel in the foreground colour, while SubHeader and
        /// Standard use their own factory methods. The text starts at Vector2.Zero, and Update
        /// moves it into place.
        /// </summary>
        public UITextArea(string name, string text, Role role, Rectangle bounds, UIControl parent)
            : base(name, parent)
        {
            mBounds = bounds;

            mAlignment = TextAlignment.Left;

            switch (role)
            {
                default:
                    break;
                case Role.Header:
                    mLabelText = TextFactory.Instance().CreateUIHeaderText(text, Vector2.Zero, Settings.HeaderColor);
                    break;
                case Role.SubHeader:
                    mLabelText = TextFactory.Instance().CreateUISubHeaderText(text, Vector2.Zero, Settings.HeaderColor);
                    break;
                case Role.Standard:
                    mLabelText = TextFactory.Instance().CreateUIStdText(text, Vector2.Zero, Settings.ForegroundColor);
                    break;
                case Role.TitleLabel:
                    mLabelText = TextFactory.Instance().CreateUIHeaderText(text, Vector2.Zero, Settings.ForegroundColor);
                    break;
            }
        }
        #endregion

        #region Public Methods
        public override void Update(GameTime gameTime)
        {
            // When the control is hidden, the whole method is skipped, including base.Update, so
            // nothing is drawn.
            if (mVisible)
            {
                base.Update(gameTime);

                Vector2 textSize = mLabelText.GetTextSize();

                // empty text always attaches to the left hand side
                switch (textSize.X == 0f ? TextAlignment.Left : mAlignment)
                {
                    // attach to the left hand side
                    case TextAlignment.Left:
                        mLabelText.X = this.X;
                        break;

                    // Scoot text to the middle
                    case TextAlignment.Center:
                        // Center adds half the bounds width using integer division, so X 100 with
                        // width 201 gives the text an X of 200. Whether that centres the text
                        // depends on the TextObject's origin preset.
                        mLabelText.X = this.X + mBounds.Width / 2;
                        break;

                    // Align to the right
                    case TextAlignment.Right:
                        // Right moves the text left by its measured width so that it ends at the
                        // control's X. For example, X 400 and a width of 120 give 280.
                        mLabelText.X = this.X - textSize.X;
                        break;
                }

                mLabelText.Y = this.Y;


                // Draw the object
                ManticoreEngine.Renderer.DisplayList.AddObject(mLabelText, Layer.HUD);
            }
        }
        #endregion
    } // End of Class
} // End of Namespace
