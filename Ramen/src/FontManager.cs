/*
 * Loads a fixed set of sprite fonts once, when constructed, and hands them out by name through a
 * read-only indexer. Loading happens in the constructor, so the content manager must be ready
 * before a FontManager is built.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Manticore;

namespace Ramen
{
    public class FontManager
    {
        private Dictionary<string, SpriteFont> mFonts;

    #region constructors

        public FontManager()
        {
            mFonts = new Dictionary<string, SpriteFont>();
            // Called after the dictionary is created, because LoadFonts adds straight into it.
            LoadFonts();
        }

    #endregion

        /// <summary>
        /// Each font is stored under the same string used as its content asset name, so callers
        /// index with that name, for example "Motorwerk24". Dictionary.Add throws on a repeated
        /// key, so every name added here must be distinct.
        /// </summary>
        private void LoadFonts()
        {
            mFonts.Add("Moire12", ManticoreEngine.ContentManager.Load<SpriteFont>("Moire12"));
            mFonts.Add("Moire14L", ManticoreEngine.ContentManager.Load<SpriteFont>("Moire14L"));
            mFonts.Add("Moire14", ManticoreEngine.ContentManager.Load<SpriteFont>("Moire14"));
            mFonts.Add("Moire16", ManticoreEngine.ContentManager.Load<SpriteFont>("Moire16"));
            mFonts.Add("Moire20", ManticoreEngine.ContentManager.Load<SpriteFont>("Moire20"));
            mFonts.Add("Moire30", ManticoreEngine.ContentManager.Load<SpriteFont>("Moire30"));
            mFonts.Add("Motorwerk20", ManticoreEngine.ContentManager.Load<SpriteFont>("Motorwerk20"));
            mFonts.Add("Motorwerk24", ManticoreEngine.ContentManager.Load<SpriteFont>("Motorwerk24"));
            mFonts.Add("Motorwerk32", ManticoreEngine.ContentManager.Load<SpriteFont>("Motorwerk32"));
            mFonts.Add("Motorwerk48", ManticoreEngine.ContentManager.Load<SpriteFont>("Motorwerk48"));
            mFonts.Add("Motorwerk72", ManticoreEngine.ContentManager.Load<SpriteFont>("Motorwerk72"));
            mFonts.Add("Segoe Print 18", ManticoreEngine.ContentManager.Load<SpriteFont>("Segoe Print 18"));
            mFonts.Add("Segoe Print 24", ManticoreEngine.ContentManager.Load<SpriteFont>("Segoe Print 24"));
            mFonts.Add("Segoe Print 36", ManticoreEngine.ContentManager.Load<SpriteFont>("Segoe Print 36"));
            mFonts.Add("Segoe Print 48", ManticoreEngine.ContentManager.Load<SpriteFont>("Segoe Print 48"));

        }
        /// <summary>
        /// Looking up a name that was never loaded throws KeyNotFoundException rather than
        /// returning null.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.SpriteFont this[string fontName]
        {
            get
            {
                return mFonts[fontName];
            }
        }

    }
}
