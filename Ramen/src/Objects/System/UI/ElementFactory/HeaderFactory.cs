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
                return new HeaderFactory();
            }
        }

        /// <summary>
        /// Every header uses the same 300x64 box at (640, 240), with text origin at its centre.
        /// </summary>
        public UITextArea CreateHeader(HeaderTypes type, UIControl parent)
        {
            UITextArea mNewHeader = null;

            switch (type)
            {
                case HeaderTypes.LevelLost:
                    mNewHeader = new UITextArea(
                        LevelLostHeaderName,
                        LevelLostHeader,
                        UITextArea.Role.Header,
                        new Rectangle(640, 240, 300, 64),
                        parent);
                    mNewHeader.Alignment = UITextArea.TextAlignment.Left;
                    mNewHeader.TextOriginMode =  TextObject.OriginMode.Center;
                    return mNewHeader;
                case HeaderTypes.LevelWon:
                    mNewHeader = new UITextArea(
                        LevelWonHeaderName,
                        LevelWonHeader,
                        UITextArea.Role.Header,
                        new Rectangle(640, 240, 300, 64),
                        parent);
                    mNewHeader.Alignment = UITextArea.TextAlignment.Left;
                    mNewHeader.TextOriginMode = TextObject.OriginMode.Center;
                    return mNewHeader;
                case HeaderTypes.Pause:
                    mNewHeader = new UITextArea(
                        GamePausedHeader,
                        GamePausedHeader,
                        UITextArea.Role.Header,
                        new Rectangle(640, 240, 300, 64),
                        parent);
                    mNewHeader.Alignment = UITextArea.TextAlignment.Left;
                    mNewHeader.TextOriginMode = TextObject.OriginMode.Center;
                    return mNewHeader;
                default:
                    throw new Exception("Unknown Header Type Specified.");
            }
        }
    }
}
