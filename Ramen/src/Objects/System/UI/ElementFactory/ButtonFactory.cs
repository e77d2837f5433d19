/*
 * Builds UI buttons by type. Each supported type maps to one button class, a name equal to the
 * enum name, and default bounds that the caller may replace. Only Back, Next, Retry and Play are
 * handled; any other value throws.
 */
using System;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Level;
using Manticore.Objects;
using Microsoft.Xna.Framework.Input;

namespace Ramen.Objects.System.UI.ElementFactory
{
    internal class ButtonFactory
    {
        public enum ButtonTypes
        {
            Back,
            Retry,
            Next,
            LevelTile,
            WorldTile,
            WorldBack,
            LevelBack,
            Menu,
            Play
        }

        public const string BackButtonName = "GoBack";
        public const string RetryButtonName = "Retry";
        public const string NextLevelButtonName = "NextLevel";

        private ButtonFactory()
        {
        }

        /// <summary>
        /// Returns a new factory on every access; the factory holds no state, so nothing is shared
        /// between calls.
        /// </summary>
        public static ButtonFactory Instance
        {
            get
            {
                return new ButtonFactory();
            }
        }

        public UIButton CreateButton(ButtonTypes type, UIControl parent, Rectangle? newBounds)
        {
            UIButton newButton;

            switch (type)
            {
                case ButtonTypes.Back:
                    // The button name is the enum name, here "Back", which lets callers find the
                    // button again by name, as SetFocus does.
                    newButton = new GoBackButton(ButtonTypes.Back.ToString(), parent);
                    // The defaults place the buttons on one row at y 365: Retry at 490, Back at
                    // 590, and Next and Play both at 690, all with zero width and height.
                    newButton.Bounds = new Rectangle(590, 365, 0, 0);
                    break;
                case ButtonTypes.Next:
                    newButton = new NextLevelButton(ButtonTypes.Next.ToString(), parent);
                    newButton.Bounds = new Rectangle(690, 365, 0, 0);
                    break;
                case ButtonTypes.Retry:
                    newButton = new RetryButton(ButtonTypes.Retry.ToString(), parent);
                    newButton.Bounds = new Rectangle(490, 365, 0, 0);
                    break;
                case ButtonTypes.Play:
                    newButton = new PlayButton(ButtonTypes.Play.ToString(), parent);
                    newButton.Bounds = new Rectangle(690, 365, 0, 0);
                    break;
                    
                default:
                    throw new Exception("Unknown Button Type Specified.");
            }

            // A supplied rectangle replaces the default entirely, including its position.
            if (newBounds.HasValue)
            {
                newButton.Bounds = newBounds.Value;
            }

            return newButton;
        }
    }
}
