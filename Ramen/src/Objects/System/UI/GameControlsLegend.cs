/*
 * Builds a HUD panel that shows a Controls label and four controller button graphics, each with a
 * text label beside it. The constructor creates the text and graphic objects and a dictionary of
 * offsets keyed by each object's name. Every Update places each object at the control's position
 * plus its offset and queues it on the HUD layer. Object names and dictionary keys must match
 * exactly, or Update fails the lookup.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Manticore;
using Manticore.Level;
using Ramen.Objects.System.UI;
using static Manticore.Graphics.DisplayList;

namespace Ramen.Objects.System.UI
{
    /// <summary>
    /// A window to help players understand what controls are available.
    /// </summary>
    public class GameControlsLegend : UIControl
    {
        private const int XSpread = 150;
        private const int WidthDividor = 6;
        /// <summary>
        /// Each label is placed 75 right of and 20 below its button: the A button at (213, 485)
        /// puts the sneak text at (288, 505).
        /// </summary>
        private const int TextXOffset = 75;
        private const int TextYOffset = 20;
        private const int HeaderOffset = -165;

        private const string Stomp = "stomp";
        private const string Action = "action";
        private const string Sneak = "sneak";
        private const string Crawl = "crawl";
        private const string Label = "Controls";
        private const string ButtonFont = "Segoe Print 18";
        private const string LabelFont = "Segoe Print 18";

        /// <summary>
        /// Button sprites, drawn after the text in each Update.
        /// </summary>
        private List<GameObject> mGraphicObjects;
        private List<TextObject> mTextObjects;

        /// <summary>
        /// Offsets relative to the control's position, keyed by the exact names of the text and
        /// graphic objects.
        /// </summary>
        private Dictionary<string, Vector2> mWindowCoordinates;

        #region Initialization

        public GameControlsLegend(UIWindow parent)
            : base("GameControlsLegend", parent)
        {
            mGraphicObjects     = new List<GameObject>();
            mTextObjects        = new List<TextObject>();
            mWindowCoordinates  = new Dictionary<string, Vector2>();

            Vector2 pos = new Vector2(100, 100);
            // The bounds get only a position here; width and height stay zero.
            Bounds = new Rectangle((int)pos.X, (int)pos.Y, 0, 0);

            Vector2 textCoord    = new Vector2(475, 460);
            // Button offsets sit 150 apart on one row: 213, 363, 513 and 663.
            Vector2 aButtonCoord = new Vector2(213, 485);
            Vector2 xButtonCoord = new Vector2(363, 485);
            Vector2 yButtonCoord = new Vector2(513, 485);
            Vector2 bButtonCoord = new Vector2(663, 485);

            CreateLegendTextObject(Label, LabelFont);
            mWindowCoordinates.Add("ControlsText", textCoord);
            
            CreateXboxButtonGraphic("AButtonGraphic", "A");
            mWindowCoordinates.Add("AButtonGraphic", aButtonCoord);
            CreateLegendTextObject(Sneak, ButtonFont);
            pos = new Vector2(mWindowCoordinates["AButtonGraphic"].X + TextXOffset, mWindowCoordinates["AButtonGraphic"].Y + TextYOffset);
            mWindowCoordinates.Add("sneakText", pos);

            CreateXboxButtonGraphic("BButtonGraphic", "B");
            mWindowCoordinates.Add("BButtonGraphic", bButtonCoord);
            CreateLegendTextObject(Action, ButtonFont);
            pos = new Vector2(mWindowCoordinates["BButtonGraphic"].X + TextXOffset, mWindowCoordinates["BButtonGraphic"].Y + TextYOffset);
            mWindowCoordinates.Add("actionText", pos);

            CreateXboxButtonGraphic("XButtonGraphic", "X");
            mWindowCoordinates.Add("XButtonGraphic", xButtonCoord);
            CreateLegendTextObject(Crawl, ButtonFont);
            pos = new Vector2(mWindowCoordinates["XButtonGraphic"].X + TextXOffset, mWindowCoordinates["XButtonGraphic"].Y + TextYOffset);
            mWindowCoordinates.Add("crawlText", pos);

            CreateXboxButtonGraphic("YButtonGraphic", "Y");
            mWindowCoordinates.Add("YButtonGraphic", yButtonCoord);
            CreateLegendTextObject(Stomp, ButtonFont);
            pos = new Vector2(mWindowCoordinates["YButtonGraphic"].X + TextXOffset, mWindowCoordinates["YButtonGraphic"].Y + TextYOffset);
            mWindowCoordinates.Add("stompText", pos);
        }

        private void CreateLegendTextObject(string Text, string fontName)
        {
            // The object is named by appending Text to its text, so Controls becomes ControlsText
            // and sneak becomes sneakText, matching the dictionary keys.
            TextObject tobj = new TextObject(Text + "Text", fontName);
            tobj.Text = Text;
            tobj.TextColor = Color.White;
            tobj.EnableBorder = true;
            tobj.BorderColor = Color.Black;

            mTextObjects.Add(tobj);
        }

        private void CreateXboxButtonGraphic(string name, string animation)
        {
            GameObject gob = new GameObject(name);
            // Every button graphic is built from the same ui_set_xbox_buttons stub; the animation
            // name then selects which button face is shown.
            EntityStubXML stub = ManticoreEngine.ETL.Find("ui_set_xbox_buttons");
            gob.Initialize(stub);
            gob.Sprite.PlayAnimation(animation);
            mGraphicObjects.Add(gob);
        }

        #endregion

        #region Update / Draw

        /// <summary>
        /// Positions are recomputed and every object is queued for drawing again each frame, so
        /// moving the control moves the whole legend.
        /// </summary>
        public override void Update(GameTime gmtime)
        {
            foreach (var t in mTextObjects)
            {
                t.Position = Position + mWindowCoordinates[t.Name];
                ManticoreEngine.Renderer.DisplayList.AddObject(t, Layer.HUD);
            }

            foreach (var g in mGraphicObjects)
            {
                g.Position = Position + mWindowCoordinates[g.Name];
                ManticoreEngine.Renderer.DisplayList.AddObject(g, Layer.HUD);
            }
        }

        #endregion
    }
}
