using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CoreData2D;
using Manticore.Level;

namespace Manticore.Graphics
{
    /// <summary>
    /// Builds sprites from sprite sheets held in the engine-wide cache.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// This will return a built NPSprite of a SpriteSheet, with one animation reference for each
        /// animation in the sprite sheet.  The sprite sheet is cached if it was not cached already.
        /// </summary>
        /// <param name="spriteSheet"></param>
        /// <returns></returns>
        public static NPSprite LoadSprite(string spriteSheet)
        {
            SpriteSheet newSheet = null;
            // Each sheet is loaded once and kept by name in the shared cache; later calls reuse
            // that instance.
            if (ManticoreEngine.SpriteSheetCache.ContainsKey(spriteSheet))
            {
                newSheet = ManticoreEngine.SpriteSheetCache[spriteSheet];
            }
            else
            {
                newSheet = new SpriteSheet(spriteSheet, ManticoreEngine.ContentManager);
                ManticoreEngine.SpriteSheetCache.Add(spriteSheet, newSheet);
            }

            NPAnimationListXML AnimationListXML = new NPAnimationListXML();
            List<SpriteAnimReferenceXML> AnimRefListXML = new List<SpriteAnimReferenceXML>();
            SpriteAnimReferenceXML refXML; 
            foreach (NPAnimation anim in newSheet.Animations)
            {
                refXML = new SpriteAnimReferenceXML();
                // Each animation is referenced under its own name, so the sprite's animation names
                // match the sheet's.
                refXML.AnimationName = anim.AnimationInfo.Name;
                refXML.ReferenceName = anim.AnimationInfo.Name;
                refXML.SpriteSheetName = anim.SourceSpriteSheet.SpritesheetName;
                AnimRefListXML.Add(refXML);
            }

            AnimationListXML.Animations = AnimRefListXML;
            
            // Build the sprite from the cached sprite sheets, so the sprite sheet content is not reloaded.
            return new NPSprite(AnimationListXML, ManticoreEngine.SpriteSheetCache);
        }



    }
}
