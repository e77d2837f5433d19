/*
 * Builds preset TextObjects for each kind of on-screen text. Each method fixes the font, the first
 * constructor argument and the behaviour flags, while callers supply the message, position and
 * colour. A single shared instance is created with the type and returned by Instance. The floater
 * methods return text that is already moving upward and fading; the others only set appearance and
 * placement.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Graphics;

namespace Ramen.Objects
{
    public class TextFactory
    {
        private static TextFactory mFactory = new TextFactory();
        public static TextFactory Instance()
        {
            return mFactory;
        }// Instance

        /// <summary>
        /// A push of -7 on Y moves the text up the screen. KillOnFadeOut is set and FadeOut starts
        /// at once, so the caller gets text that is already fading, with TTL set to 3000 as well.
        /// </summary>
        public TextObject CreateFloaterText(string message, Vector2 position, Color color)
        {
            string font = "Moire12";

            TextObject energyFloaterText = new TextObject("FloatTxt", font)
            {
                Text = message,
                TextColor = color
            };
            energyFloaterText.Movement.Push(0.0f, -7.0f);
            energyFloaterText.KillOnFadeOut = true;
            energyFloaterText.TTL = 3000;
            energyFloaterText.Position = position;
            energyFloaterText.EnableBorder = true;
            energyFloaterText.FadeOut(0.75f);
            

            return energyFloaterText;
        }

        /// <summary>
        /// Same as the floater text, but drawn on the HUD layer, rising a little faster and
        /// fading at 0.5.
        /// </summary>
        public TextObject CreateFloatingItemPickupText(string message, Vector2 position, Color color)
        {
            string font = "Moire12";
            TextObject floaterText = new TextObject("ItemTxt", font)
            {
                RenderLayer = DisplayList.Layer.HUD,
                Text = message,
                TextColor = color
            };
            floaterText.Movement.Push(0.0f, -8.0f);
            floaterText.KillOnFadeOut = true;
            floaterText.TTL = 3000;
            floaterText.Position = position;
            floaterText.EnableBorder = true;
            floaterText.FadeOut(0.5f);
            return floaterText;
        }

        public TextObject CreateMenuItemText(string message, Vector2 position, TextObject.OriginMode origin, Color color)
        {
            string font = "Moire14";

            TextObject menuText = new TextObject("MenuItemTxt", font)
            {
                Text = message,
                TextColor = color,
                Position = position,
                OriginPreset = origin
            };
            return menuText;
        }

        public TextObject CreateCinematicText(string message, Vector2 position, TextObject.OriginMode origin, Color color)
        {
            string font = "Moire16";

            // The nested Movement initializer sets MaxMoveVelocity on the object's existing
            // Movement instead of assigning a new one. The text starts with a velocity cap of 6.5
            // on each axis.
            TextObject mediumText = new TextObject("CineTxt", font)
            {
                Text = message,
                TextColor = color,
                Position = position,
                OriginPreset = origin,
                Movement =
                {
                    MaxMoveVelocity = new Vector2(6.5f, 6.5f),
                }
                
            };

            return mediumText;
        }

        public TextObject CreateUIHeaderText(string message, Vector2 position, Color color)
        {
            string font = "Segoe Print 24";

            // The only preset here that sets BorderColor, giving the header a black border.
            TextObject bigText = new TextObject("UIHeaderTxt", font)
            {
                Text = message,
                TextColor = color,
                Position = position,
                BorderColor = Color.Black,
                EnableBorder = true,
                OriginPreset = TextObject.OriginMode.Left
            };

            return bigText;
        }

        /// <summary>
        /// Sub-header and standard text share font and left origin and have no border; they differ
        /// only in the first constructor argument.
        /// </summary>
        public TextObject CreateUISubHeaderText(string message, Vector2 position, Color color)
        {
            string font = "Moire16";

            TextObject bigText = new TextObject("UISubTxt", font)
            {
                Text = message,
                TextColor = color,
                Position = position,
                OriginPreset = TextObject.OriginMode.Left
            };

            return bigText;
        }

        public TextObject CreateUIStdText(string message, Vector2 position, Color color)
        {
            string font = "Moire16";

            TextObject bigText = new TextObject("UIStdTxt", font)
            {
                Text = message,
                TextColor = color,
                Position = position,
                OriginPreset = TextObject.OriginMode.Left
            };

            return bigText;
        }

        public TextObject CreateCreditsText(string message, Vector2 position, Color color)
        {
            string font = "Motorwerk20";

            // Credits text is the only preset with a drop shadow, drawn in black on top of a
            // border.
            TextObject bigText = new TextObject("CreditTxt", font)
            {
                Text = message,
                TextColor = color,
                Position = position,
                OriginPreset = TextObject.OriginMode.Left,
                EnableBorder = true,
                EnableDropShadow = true,
                DropShadowColor = Color.Black
            };

            return bigText;
        }

    }//TextFactory
}
