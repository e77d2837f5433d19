/*
 * Builds the header text areas for the pause, level-won and level-lost screens. Each call to
 * Instance returns a new factory that keeps no state, and CreateHeader turns a HeaderTypes value
 * into a UITextArea attached to the given parent. Every type gets the same 300x64 box at (640,
 * 240), left alignment and a centred text origin, and differs only in control name and text.
 */
using System;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Level;

namespace Ramen.Objects.System.UI.ElementFactory
{
    /// <summary>
    /// Builds the header text areas for the pause, won and lost screens.
    /// </summary>
    internal class HeaderFactory
    {
        public enum HeaderTypes
        {
            Pause,
            LevelWon,
            LevelLost
        }

        protected const string GamePausedHeaderName = "GamePauseHeader";
        protected const string GamePausedHeader = "GAME PAUSED";
        protected const string LevelWonHeaderName = "LevelWonHeader";
        protected const string LevelWonHeader = "NINJA SUCCESS!";
        protected const string LevelLostHeaderName = "LevelLostHeader";
        protected const string LevelLostHeader = "FAILED!";

        private HeaderFactory()
        {
        }

        public static HeaderFactory Instance
        {
            get
            {
                // A new factory is created on every access, which works because the factory holds
                // no fields.
                return new HeaderFactory();
            }
        }

        /// <summary>
        /// Every header uses the same 300x64 box at (640, 240), with text origin at its centre.
        /// </summary>
        public UITextArea CreateHeader(HeaderTypes type, UIControl parent)
        {
            // Every case returns or throws, so this null is never returned.
            UITextArea newHeader = null;

            switch (type)
            {
                case HeaderTypes.LevelLost:
                    newHeader = new UITextArea(
                        LevelLostHeaderName,
                        LevelLostHeader,
                        UITextArea.Role.Header,
                        new Rectangle(640, 240, 300, 64),
                        parent);
                    newHeader.Alignment = UITextArea.TextAlignment.Left;
                    newHeader.TextOriginMode =  TextObject.OriginMode.Center;
                    return newHeader;
                case HeaderTypes.LevelWon:
                    newHeader = new UITextArea(
                        LevelWonHeaderName,
                        LevelWonHeader,
                        UITextArea.Role.Header,
                        new Rectangle(640, 240, 300, 64),
                        parent);
                    newHeader.Alignment = UITextArea.TextAlignment.Left;
                    newHeader.TextOriginMode = TextObject.OriginMode.Center;
                    return newHeader;
                // The pause header passes GamePausedHeader as both control name and text, so its
                // name is "GAME PAUSED" and GamePausedHeaderName is not used here.
                case HeaderTypes.Pause:
                    newHeader = new UITextArea(
                        GamePausedHeader,
                        GamePausedHeader,
                        UITextArea.Role.Header,
                        new Rectangle(640, 240, 300, 64),
                        parent);
                    newHeader.Alignment = UITextArea.TextAlignment.Left;
                    newHeader.TextOriginMode = TextObject.OriginMode.Center;
                    return newHeader;
                // Only reached by a HeaderTypes value outside the three named members, such as an
                // integer cast to the enum.
                default:
                    throw new Exception("Unknown Header Type Specified.");
            }
        }
    }
}
