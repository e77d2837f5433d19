using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CoreData2D
{
    /// <summary>
    /// A class to store a texture (sheet) and its information
    /// </summary>
    public class SpriteSheet
    {
        #region Variables
        private Texture2D mTexture;
        private string mSpritesheetName;

        /// <summary>
        /// Parsed from "&lt;name&gt;&lt;GraphicsXMLExtension&gt;" under the content-root sprite
        /// sheet path. It must be non-null after LoadTexture, or an exception is thrown.
        /// </summary>
        private NPSpriteSheetXML mAnimationData;
        private List<NPAnimation> mAnimations;
        /// <summary>
        /// Maps each animation name to the same instance held in mAnimations. A duplicate name in
        /// the XML makes CreateAnimations throw.
        /// </summary>
        private Dictionary<string, NPAnimation> mAnimationsFastLookUp;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new SpriteSheet
        /// </summary>
        public SpriteSheet(String spritesheetName, ContentManager contentManager)
        {
            mAnimations = new List<NPAnimation>();
            mAnimationsFastLookUp = new Dictionary<string, NPAnimation>();

            mSpritesheetName = spritesheetName; // no extension

            // loads the texture and animations
            LoadTexture(spritesheetName, contentManager);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This loads the XML spritesheet texture and animations from file
        /// </summary>
        public void LoadTexture(String spritesheetName, ContentManager contentManager)
        {
            //Loads the texture for the SpriteSheet
            mTexture = contentManager.Load<Texture2D>(System.IO.Path.Combine(PathSettings.GraphicsSpriteSheetsPath, spritesheetName));

            //Loads and parses the animation XML file
            mAnimationData = NPSpriteSheetXML.Load(System.IO.Path.Combine(PathSettings.GraphicsSpriteSheetsPathWithContentRoot,
                spritesheetName + PathSettings.GraphicsXMLExtension));

            // A failed XML load leaves the newly loaded texture in place but no usable animations.
            if (mAnimationData == null)
            {
                throw new NPException(Errors.FailedToLoadSpritesheet + spritesheetName + ".xml");
            }

            // create all the animations
            CreateAnimations();
        }
        #endregion

        #region Private Methods

        private void CreateAnimations()
        {
            // Clearing first lets LoadTexture be called again without stacking duplicates or
            // hitting duplicate-key errors.
            mAnimations.Clear();
            mAnimationsFastLookUp.Clear();
            for (int i = 0; i < mAnimationData.Animations.Count; i++)
            {
                NPAnimationInfoXML aniInfo = mAnimationData.Animations[i];
                NPAnimation ani = new NPAnimation(this, aniInfo.Name);

                mAnimations.Add(ani);
                mAnimationsFastLookUp.Add(aniInfo.Name, ani);
            }            
        }
        #endregion

        #region Properties
        public string SpritesheetName
        {
            get { return mSpritesheetName; }
        }

        public Texture2D Texture
        {
            get { return mTexture; }
        }

        /// <summary>
        /// indexer returns null if animation does not exist in sheet
        /// </summary>
        public NPAnimation this[string animationName]
        {
            get
            {
                // Returns null instead of throwing, and NPSprite relies on that to report a
                // clearer error.
                if (mAnimationsFastLookUp.ContainsKey(animationName))
                {
                    return mAnimationsFastLookUp[animationName];
                }
                return null;
            }
        }

        public List<NPAnimation> Animations
        {
            get { return mAnimations; }
        }

        internal NPSpriteSheetXML AnimationInfo
        {
            get { return mAnimationData; }
        }
        #endregion
    }
}
