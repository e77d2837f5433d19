/*
 * Shared menu text colors, set once by the static constructor: white text, gold for the selected
 * item and orange for headers. The fields are public and writable, so a change affects every
 * reader.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Graphics;
using Manticore.Level;

namespace Ramen.Objects.System.UI
{
    public class Settings
    {
        static Settings()
        {
            ForegroundColor = Color.White;
            SelectedItemColor = Color.Gold;
            HeaderColor = Color.Orange;
        }

        public static Color ForegroundColor;
        public static Color SelectedItemColor;
        public static Color HeaderColor;
    }


 
}
