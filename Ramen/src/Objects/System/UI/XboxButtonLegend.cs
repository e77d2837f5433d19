/*
 * Builds optional on-screen hints for the B (Back) and A (Accept) buttons. Each hint is a sprite
 * from the ui_set_xbox_buttons template plus a bordered white label. The constructor creates only
 * the pieces whose flags are set. Update adds the pieces that exist to the HUD layer of the
 * renderer's display list each time it is called.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Manticore;
using Manticore.Objects;
using Manticore.Graphics;
using Manticore.Level;

namespace Ramen.Objects.System.UI
{
    public class XboxButtonLegend
    {
        // This is from top left corner
        const int MasterXOffset = -20;
        const int MasterYOffset = 52;

        const int TopButtonXOffset = MasterXOffset-160;
        const int BotButtonXOffset = MasterXOffset-180;

        const int TextTopXOffset = TopButtonXOffset + 75;
        const int TextBotXOffset = BotButtonXOffset + 75;

        const int TopButtonYOffset = MasterYOffset - 252;
        const int BotButtonYOffset = MasterYOffset - 302;

        const int TextTopYOffset = TopButtonYOffset + 25;
        const int TextBotYOffset = BotButtonYOffset + 25;

        private GameObject mBButtonGraphic;
        private TextObject mBackText;
        private GameObject mAButtonGraphic;
        private TextObject mAcceptText;

        public XboxButtonLegend(bool backButtonOn, bool acceptButtonOn)
        {
            Vector2 buttonPos = Vector2.Zero;

            if(backButtonOn)
            {
                // The B graphic sits at (1080, 572) and its label at (1155, 597), offset 75 right
                // and 25 down.
                buttonPos = new Vector2(1080, 572);
                mBButtonGraphic = InitializeXboxButtonPiece("BButtonGraphic", "B", buttonPos);
                buttonPos = new Vector2(1080 + 75, 572 + 25);
                mBackText = new TextObject("BackText", "Motorwerk24");
                mBackText.Text = "Back";
                mBackText.TextColor = Color.White;
                mBackText.EnableBorder = true;
                mBackText.BorderColor = Color.Black;
                mBackText.Position = buttonPos;
            }

            if (acceptButtonOn)
            {
                // The A hint sits 50 pixels above the B hint and 20 to the left: graphic at (1060,
                // 522), label at (1135, 547).
                buttonPos = new Vector2(1080-20, 522);
                mAButtonGraphic = InitializeXboxButtonPiece("AButtonGraphic", "A", buttonPos);
                buttonPos = new Vector2(1080 + 75-20, 522 + 25);
                mAcceptText = new TextObject("AcceptText", "Motorwerk24");
                mAcceptText.Text = "Accept";
                mAcceptText.TextColor =Color.White;
                mAcceptText.EnableBorder = true;
                mAcceptText.BorderColor = Color.Black;
                mAcceptText.Position = buttonPos;
            }
        }

        /// <summary>
        /// Each button is a fresh object from the same template. The animation named by the button
        /// letter selects which button it shows.
        /// </summary>
        private GameObject InitializeXboxButtonPiece(string name, string animation, Vector2 position)
        {
            GameObject button = new GameObject(name);
            EntityStubXML xmlData = ManticoreEngine.ETL.Find("ui_set_xbox_buttons");
            button.Initialize(xmlData);
            button.Sprite.PlayAnimation(animation);
            button.Position = position;
            return button;
        }

        public void Update()
        {
            // The label is added under the graphic's null check because the constructor always
            // creates the two together.
            if (mBButtonGraphic != null)
            {
                ManticoreEngine.Renderer.DisplayList.AddObject(mBButtonGraphic,
                    DisplayList.Layer.HUD);
                ManticoreEngine.Renderer.DisplayList.AddObject(mBackText,
                    DisplayList.Layer.HUD);
            }

            if (mAButtonGraphic != null)
            {
                ManticoreEngine.Renderer.DisplayList.AddObject(mAButtonGraphic,
                    DisplayList.Layer.HUD);
                ManticoreEngine.Renderer.DisplayList.AddObject(mAcceptText,
                    DisplayList.Layer.HUD);
            }
        }

    }
}
