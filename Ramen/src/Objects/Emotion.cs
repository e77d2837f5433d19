using System;

using Microsoft.Xna.Framework;

using Manticore;
using Manticore.Objects;
using Manticore.Physics;
using Manticore.Level;
using Manticore.Graphics;

namespace Ramen.Objects
{
    /// <summary>
    /// This class provides the ability to "emote" or provide an emoticon to the host entity.
    /// </summary>
    public class Emotion
    {
		public enum EmotionType
        {
            /// <summary>
            /// There's nothing wrong here.
            /// </summary>
            None,
            /// <summary>
            /// Goons have been stunned.
            /// </summary>
            Stunned,
            /// <summary>
            /// For Dude, this means something's wrong.
            /// </summary>
            Suspicious,
            /// <summary>
            /// THERE'S A NINJA
            /// </summary>
            Alert,
            /// <summary>
            /// The entity is asleep.
            /// </summary>
            Sleep,
            /// <summary>
            /// For Goons, this means they heard music.
            /// </summary>
            Music,
            /// <summary>
            /// A dude wants the ninja to push him
            /// </summary>
            PushMe,
            Quit
        }

        #region ANIMATION_NAMES

        const string EmotionSPR = "entity_icons";

        const string StunnedAnimation = "Stars";
        const string AlertAnimation = "NinjaSpotted";
        const string SuspiciousAnimation = "FeetQuestion";
        const string QuitAnimation = "NinjaQuestion";
        const string SleepAnimation = "ZZZs";
        const string PlayMusicAnimation = "Music";
        const string PushMe = "PushMe";
        #endregion

        private EntityHandle mHost;
        private EmotionType mEmotion;
		private SimpleSpriteEntity mGraphic;
        private float mRotationSpeed;

        // how long the emote will last depending on which emote it is
        private TimeSpan mEmoticonLife = TimeSpan.Zero;
        /// <summary>
        /// MaxValue means no timeout: the emote stays until it is replaced or cleared.
        /// </summary>
        private TimeSpan mKillOffTime = TimeSpan.MaxValue;

        /// <summary>
        /// Constructs a singular emotion object.
        /// </summary>
        /// <param name="host">The entity from which this emoticon will emanate.</param>
        public Emotion(EntityHandle host)
        {
            mHost = host;
            mEmotion = EmotionType.None;
			mGraphic = new SimpleSpriteEntity(EmotionSPR);
        }

        /// <summary>
        /// Sets the emotion for this object.
        /// </summary>
        /// <param name="type">The emotion to set.</param>
        public void SetEmotion(EmotionType type)
        {
			// Setting the current emotion again returns early, so the animation is not restarted
			// and the rotation is not reset.
			if (mEmotion == type) return;
            mEmotion = type;
			// None has no case, so changing to None keeps the old graphic state; Update just stops
			// drawing it.
			switch (mEmotion)
			{
				case EmotionType.Stunned:
                    mGraphic.Sprite.PlayAnimation(StunnedAnimation);
                    mGraphic.Rotation = 0f;
                    // Only Stunned spins, at 3 degrees per update (not per second), one turn every
                    // 120 updates.
                    mRotationSpeed = 3f;
					break;

				case EmotionType.Sleep:
                    mGraphic.Sprite.PlayAnimation(SleepAnimation);
                    mGraphic.Rotation = 0f;
                    mRotationSpeed = 0f;
					break;

				case EmotionType.Alert:
                    mGraphic.Sprite.PlayAnimation(AlertAnimation);
                    mGraphic.Rotation = 0f;
                    mRotationSpeed = 0f;
					break;

				case EmotionType.Music:
                    mGraphic.Sprite.PlayAnimation(PlayMusicAnimation);
					mGraphic.Rotation = 0f;
					mRotationSpeed = 0f;
					break;

				case EmotionType.Quit:
                    mGraphic.Sprite.PlayAnimation(QuitAnimation);
                    mGraphic.Rotation = 0f;
                    mRotationSpeed = 0f;
					break;

				case EmotionType.Suspicious:
                    mGraphic.Sprite.PlayAnimation(SuspiciousAnimation);
                    mGraphic.Rotation = 0f;
                    mRotationSpeed = 0f;
					break;

                case EmotionType.PushMe:
					mGraphic.Sprite.PlayAnimation(PushMe);
					mGraphic.Rotation = 0f;
					mRotationSpeed = 0f;
					break;
			}
        }

        /// <summary>
        /// Sets the emotion for this object.
        /// </summary>
        /// <param name="type">The emotion to set.</param>
        /// <param name="emoteLength">The amount of time to emote before being cleared</param>
        public void SetEmotion(EmotionType type, TimeSpan emoteLength)
        {
            SetEmotion(type);
            // The timed overload sets the kill time even when the emotion is unchanged; the
            // elapsed life is reset only when no timeout was running, so time already spent on a
            // timed emote counts toward the new length.
            if (mKillOffTime == TimeSpan.MaxValue)
                mEmoticonLife = TimeSpan.Zero;
            mKillOffTime = emoteLength;
        }

        /// <summary>
        /// Updates the emotion.
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // With no host or no emotion nothing is drawn and the life timer does not advance.
            if ((mHost.EntityExists == false) || (mEmotion == EmotionType.None))
                return;

            if (mRotationSpeed != 0f)
                mGraphic.Rotation += MathHelper.ToRadians(mRotationSpeed);

            Vector2 v = mHost.Entity.Sprite.AnimationControl.CurrentHotSpot;
            if (mHost.Entity.Sprite.Flipped)
                v = new Vector2(v.X * -1f, v.Y);

            mGraphic.Position = v + mHost.Entity.Position;
            mGraphic.Update(gameTime);
			ManticoreEngine.Renderer.DisplayList.AddObject(mGraphic, DisplayList.Layer.HUD);

            mEmoticonLife += gameTime.ElapsedGameTime;
            if (mEmoticonLife >= mKillOffTime)
            {
                // On timeout the emotion goes back to None and the timer to no timeout, so a later
                // plain SetEmotion lasts indefinitely.
                mEmotion = EmotionType.None;
                mEmoticonLife = TimeSpan.Zero;
                mKillOffTime = TimeSpan.MaxValue;
            }
        }

        #region GETTER/SETTER_METHODS

        public EmotionType EmotionIcon
        {
            get { return mEmotion; }
            set { SetEmotion(value); }
        }

        #endregion
    }
}
