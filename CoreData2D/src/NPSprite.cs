/*
 * Gathers named animations pulled from cached sprite sheets and passes playback to an
 * NPAnimationController that is built with a reference to this sprite. It also runs a simple fade:
 * FadeIn or FadeOut set a speed and a state, and each Update moves Alpha toward MaxAlpha or
 * MinAlpha before advancing the controller. Alpha changes are mirrored into AlphaState as a white
 * tint scaled by alpha. Update has to be called every frame for fades and animation to advance.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CoreData2D
{
    /// <summary>
    /// A seriries of animations with XML attached.
    /// </summary>
    public class NPSprite
    {
        #region Variables
        public enum RenderState
        {
            Normal,
            FadingIn,
            FadingOut
        }

        /// <summary>
        /// Maps the sprite's own animation names to NPAnimation objects. These can differ from the
        /// reference names inside the sheet.
        /// </summary>
        protected Dictionary<string, NPAnimation> mAnimation;
        protected NPAnimationController mAnimController;

        protected string mDefaultAnimation;
        protected string mPlayingAnimation;

        protected bool mFlipped;

        /// <summary>
        /// Normal means no fade is running, and Update skips UpdateRenderState in that state.
        /// </summary>
        protected RenderState mRenderState;
        protected float mAlpha;
        protected float mMaxAlpha;
        protected float mMinAlpha;
        protected Color mAlphaState;
        /// <summary>
        /// Alpha units per second; the sign comes from the render state, not from this value.
        /// </summary>
        protected float mAlphaRampSpeed;
        #endregion

        #region Properties
        public NPAnimation this[string animationName]
        {
            get
            {
                // Uses the dictionary indexer directly, so an unknown name throws
                // KeyNotFoundException.
                return mAnimation[animationName];
            }
        }

        //This property is used to control the playing of the various animations
        public NPAnimationController AnimationControl
        {
            get
            {
                return mAnimController;
            }
        }

        //This property returns the animation that is currently playing
        public NPAnimation CurrentAnimation
        {
            get
            {
                return mAnimController.CurrentAnimation;
            }
        }

        //This property returns the game object's defualt animation
        public NPAnimation DefaultAnimation
        {
            get
            {
                // If no animation was ever set as default the name is null, and the dictionary
                // lookup throws ArgumentNullException.
                return this[mDefaultAnimation];
            }
        }

        public string DefaultAnimationName
        {
            get { return mDefaultAnimation; }
        }

        public string PlayingAnimationName
        {
            get { return mPlayingAnimation; }
        }

        public bool Flipped
        {
            get { return mFlipped; }
            set { mFlipped = value; }
        }

        public int AnimationCount
        {
            get { return mAnimation.Count; }
        }

        public bool IsDoneAnimating
        {
            get { return mAnimController.IsDoneAnimating; }
        }

        #region Alpha Variables

        public float Alpha
        {
            get { return mAlpha; }
            set 
            { 
                mAlpha = value;
                // Multiplying Color.White by alpha scales all four channels, so 0.5 gives roughly
                // half-intensity white at half opacity.
                mAlphaState = Color.White* mAlpha;
            }
        }

        public float MaxAlpha
        {
            get { return mMaxAlpha; }
            set { mMaxAlpha = value; }
        }

        public float MinAlpha
        {
            get { return mMinAlpha; }
            set { mMinAlpha = value; }
        }

        public Color AlphaState
        {
            get { return mAlphaState; }
        } 
        #endregion

        #endregion

        #region Constructors
        public NPSprite()
        {
            mAnimation = new Dictionary<string, NPAnimation>();
            // The controller gets this sprite before any animations are added, so it must not need
            // them while it is being built.
            mAnimController = new NPAnimationController(this);
            mDefaultAnimation = null;
            // Stays empty until an animation is named as playing by the list constructor or by
            // PlayAnimation.
            mPlayingAnimation = string.Empty;

            mRenderState = RenderState.Normal;
            mAlpha = 1f;
            mMaxAlpha = 1f;
            mMinAlpha = 0f;
            mAlphaState = Color.White * mAlpha;
        }

        /// <summary>
        /// Create a sprite with a given animation list
        /// </summary>
        public NPSprite(NPAnimationListXML animationList, Dictionary<string, SpriteSheet> spriteSheetCache)
            : this()
        {
            // setup the animations we need
            for (int i = 0; i < animationList.Animations.Count; i++)
            {
                
                SpriteAnimReferenceXML currAnim = animationList.Animations[i];
                // A missing sheet throws NPException with the sheet name appended. A sheet that
                // lacks the reference makes the sheet indexer return null, which throws with all
                // three names formatted in.
                if (spriteSheetCache.ContainsKey(currAnim.SpriteSheetName))
                {
                    NPAnimation sheetAnimation = spriteSheetCache[currAnim.SpriteSheetName][currAnim.ReferenceName];
                    if (sheetAnimation != null)
                    {
                        // Several list entries may point at the same sheet animation under
                        // different names. A repeated AnimationName makes Dictionary.Add throw
                        // ArgumentException.
                        mAnimation.Add(currAnim.AnimationName, sheetAnimation);

                        // if we dont have a default animation, use the first as default
                        if (mDefaultAnimation == null)
                        {
                            mDefaultAnimation = currAnim.AnimationName;
                            mPlayingAnimation = currAnim.AnimationName;
                        }
                    }
                    else
                    {
                        throw new NPException(string.Format(Errors.AnimationNotFoundInSheet, currAnim.AnimationName,
                                                                                            currAnim.ReferenceName, 
                                                                                            currAnim.SpriteSheetName));
                    }
                }
                else { throw new NPException(Errors.SpriteSheetNotFoundInCache + currAnim.SpriteSheetName); }
            }
        }
        #endregion

        #region Public Methods
        public void PlayAnimation(string name)
        {
            if (mAnimation.ContainsKey(name))
            {
                // An unknown name is ignored, and the previous animation and name stay as they
                // were.
                mAnimController.PlayAnimation(mAnimation[name], NPAnimationController.PlayMode.Forward);
                mPlayingAnimation = name;
            }
        }

        public void PlayAnimationAtLastFrame(string name)
        {
            if (mAnimation.ContainsKey(name))
            {
                mAnimController.PlayAnimation(mAnimation[name], NPAnimationController.PlayMode.Forward);
                // Must come after PlayAnimation so that the jump applies to the animation just
                // handed to the controller.
                mAnimController.GoToLastFrame();
                mPlayingAnimation = name;
            }
        }

        public bool HasAnimation(string name)
        {
            return mAnimation.ContainsKey(name);
        }

        public void AddAnimation(string name, NPAnimation animation)
        {
            // Does not change the default animation, and a name that already exists throws
            // ArgumentException.
            mAnimation.Add(name, animation);            
        }

        #region Alpha Methods

        /// <summary>
        /// Set the render state of the NPSprite to Fading Out.
        /// Begins the updating process of fading out until its alpha reaches the minimum alpha.
        /// </summary>
        /// <param name="speedInUnitsPerSecond">
        /// How fast the sprite fades to a given alpha value.
        /// </param>
        public void FadeOut(float speedInUnitsPerSecond)
        {
            // Only arms the fade; Alpha changes on later Update calls.
            mAlphaRampSpeed = speedInUnitsPerSecond;
            mRenderState = RenderState.FadingOut;
        }

        /// <summary>
        /// Set the render state of the NPSprite to Fading In.
        /// Begins the updating process of fading in until its alpha reaches the maximum alpha.
        /// </summary>
        /// <param name="speedInUnitsPerSecond">
        /// How fast the sprite fades to a given alpha value.
        /// </param>
        public void FadeIn(float speedInUnitsPerSecond)
        {
            mAlphaRampSpeed = speedInUnitsPerSecond;
            mRenderState = RenderState.FadingIn;
        }

        #endregion

        public virtual void Update(GameTime gameTime)
        {
            // The fade is applied before the animation controller advances within the same frame.
            if (mRenderState != RenderState.Normal)
            {
                UpdateRenderState(gameTime);
            }
            mAnimController.Update(gameTime);
        }

        #region Alhpa
        protected void UpdateRenderState(GameTime gameTime)
        {
            if (mRenderState == RenderState.FadingOut)
            {
                // The step is the speed scaled by elapsed milliseconds. For example, a speed of 2
                // over a 16 ms frame lowers alpha by 0.032.
                if (mAlpha > mMinAlpha) { Alpha -= mAlphaRampSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000f; }

                if (mAlpha <= mMinAlpha)
                {
                    // Clamps any overshoot to the limit and ends the fade. If alpha already sits
                    // at or below MinAlpha, it snaps to MinAlpha on the first Update.
                    Alpha = mMinAlpha;
                    mRenderState = RenderState.Normal;
                }
            }
            // make the sprite fade in
            else if (mRenderState == RenderState.FadingIn)
            {
                if (mAlpha < mMaxAlpha) { Alpha += mAlphaRampSpeed * gameTime.ElapsedGameTime.Milliseconds / 1000f; }

                if (mAlpha >= mMaxAlpha)
                {
                    Alpha = mMaxAlpha;
                    mRenderState = RenderState.Normal;
                }
            }

        }

        #endregion

        /// <summary>
        /// Empty by default.
        /// </summary>
        public virtual void Draw(Vector2 position)
        {
        }

        #endregion

        
    }
}
