/*
 * Models noises as circles that grow from a point until they reach their radius, and delivers them
 * to on-screen monsters. Each frame, Update grows every live sound and hands it to each on-screen
 * monster inside its current circle. It then drops finished sounds and advances the visual sound
 * bubbles, returning finished bubbles to a pool. AddSound posts a new sound, optionally with a
 * bubble, and Clear drops all sounds and recycles the active bubbles. Initialize must run before
 * any bubble can appear, since it is what fills the pool.
 */
using System;
using System.Collections.Generic;
using Ramen.Objects;
using Microsoft.Xna.Framework;
using Manticore;

namespace Ramen.Objects.System
{
    public class VirtualSoundMap
    {
        private List<SoundEvent> mSoundEvents;

        /// <summary>
        /// Bubbles are created only in InitBubblePool and then move between these two lists, so a
        /// request beyond the pool is ignored rather than allocating.
        /// </summary>
        private List<SoundBubble> mSoundBubblePool;
        private List<SoundBubble> mActiveSoundBubbles;

        public VirtualSoundMap()
        {
            mSoundEvents = new List<SoundEvent>();
            mActiveSoundBubbles = new List<SoundBubble>(10);
            mSoundBubblePool = new List<SoundBubble>(10);
            
        }

        public void Initialize() { InitBubblePool(); }

        #region Sound Bubble Methods
        private void InitBubblePool()
        {
            for (int i = 0; i < 10; ++i)
            {
                SoundBubble bubble = new SoundBubble();
                bubble.Initialize(ManticoreEngine.ETL.Find("FX_SoundBubble"));
                mSoundBubblePool.Add(bubble);
            }
        }

        /// <summary>
        /// Takes the last pooled bubble; when the pool is empty, the sound still exists but gets no
        /// bubble.
        /// </summary>
        private void ActivateBubble(SoundEvent soundEventHost)
        {
            if (mSoundBubblePool.Count > 0)
            {
                SoundBubble bub = mSoundBubblePool[mSoundBubblePool.Count - 1];
                mSoundBubblePool.RemoveAt(mSoundBubblePool.Count - 1);
                mActiveSoundBubbles.Add(bub);
                bub.StartBubble(soundEventHost);
            }
        }

        private void DeactivateBubble(SoundBubble sb)
        {
            mActiveSoundBubbles.Remove(sb);
            mSoundBubblePool.Add(sb);
        }

        /// <summary>
        /// Returns every active bubble to the pool without ending it, so the same bubbles are
        /// reused on the next level.
        /// </summary>
        private void ClearActiveBubbles()
        {
            foreach (SoundBubble bubble in mActiveSoundBubbles)
            {
                mSoundBubblePool.Add(bubble);
            }
            mActiveSoundBubbles.Clear();
        }
        #endregion

        public void Clear()
        {
            mSoundEvents.Clear();
            this.ClearActiveBubbles();
        }

        /// <summary>
        /// The sound starts at radius 0 and grows toward the given radius, measured in the same
        /// world units as entity positions.
        /// </summary>
        public void AddSound(Vector2 location, float radius, SoundEvent.SoundType type, bool generateBubble)
        {
            SoundEvent e = new SoundEvent(location, radius, type);
            mSoundEvents.Add(e);
            if (generateBubble)
            {
                ActivateBubble(e);
            }
        }

        public void Update(GameTime gameTime)
        {
            // Only monsters in partitions that intersect the camera viewport can hear sounds, so
            // anything off screen is never notified.
            List<Manticore.Objects.BaseEntity> onScreenEnts = ManticoreEngine.GOM.FindAllEntitiesInIntersectingPartitions(ManticoreEngine.Camera.PartitionViewport);
            for (int i = 0; i < mSoundEvents.Count; ++i)
            {
                mSoundEvents[i].Update(gameTime);
                for (int j = 0; j < onScreenEnts.Count; j++)
                {
                    switch (onScreenEnts[j].SpawnType)
                    {
                        case global::Manticore.Level.EntityStubXML.SpawnType.Monster:
                            ActorEntity ent = onScreenEnts[j] as ActorEntity;
                            // A monster inside the circle receives the same event again on every
                            // frame the event lives, not just once.
                            if (ent != null && mSoundEvents[i].CanEntityHearSound(ent))
                            {
                                ent.Script_ReceiveSoundEvent(mSoundEvents[i]);
                            }
                            break;

                    }
                }
                // The event is removed only after its final hearing check, so monsters within the
                // full radius are still told on the frame it dies; the i-- keeps the next event
                // from being skipped.
                if (!mSoundEvents[i].IsAlive)
                {
                    mSoundEvents.RemoveAt(i--);
                }
            }

            for (int i = 0; i < mActiveSoundBubbles.Count; ++i)
            {
                mActiveSoundBubbles[i].Update(gameTime);
                if (!mActiveSoundBubbles[i].IsAlive)
                {
                    DeactivateBubble(mActiveSoundBubbles[i]);
                }
                else
                {
                    // Each live bubble is queued for drawing every frame on its own render layer.
                    ManticoreEngine.Renderer.DisplayList.AddObject(mActiveSoundBubbles[i], mActiveSoundBubbles[i].RenderLayer);
                }
            }
        }
    }

    /// <summary>
    /// A noise whose hearing radius grows from 0 at 0.75 units per millisecond and dies on reaching
    /// its maximum. The default radius of 400 takes about 534 ms, which is 34 frames of 16 ms each.
    /// </summary>
    public class SoundEvent
    {
        public enum SoundType { SuspiciousNoise, AlarmingNoise, CallForHelp}

        public const float DefaultNoiseRadius = 400;
        private const float ExpansionRatePerMS = .75f;

        bool mIsAlive;
        float mCurrentRadius;
        float mMaxRadius;
        Vector2 mEpicenter;
        SoundType mSoundType;

        public SoundEvent(Vector2 epicenter, float maxRadius, SoundType type)
        {
            mEpicenter = epicenter;
            mMaxRadius = maxRadius;
            mCurrentRadius = 0;
            mSoundType = type;
            mIsAlive = true;
        }

        public void Update(GameTime gameTime)
        {
            if (mIsAlive)
            {
                // Uses the milliseconds component of the frame's elapsed time, so a 16 ms frame
                // adds 12 units.
                float radExpansion = ExpansionRatePerMS * gameTime.ElapsedGameTime.Milliseconds;
                mCurrentRadius += radExpansion;
                if (mCurrentRadius >= mMaxRadius)
                {
                    mCurrentRadius = mMaxRadius;
                    mIsAlive = false;
                }
            }
        }

        public bool CanEntityHearSound(GameObject entity)
        {
            // The comparison is inclusive, so an entity exactly on the current edge hears the
            // sound.
            return Manticore.Physics.VectorLib.GetDistanceBetween(mEpicenter, entity.Position) <= CurrentRadius;
        }

        public bool IsAlive { get { return mIsAlive; } set { mIsAlive = value; } }
        public float CurrentRadius { get { return mCurrentRadius; } }
        public float MaxRadius { get { return mMaxRadius; } }
        public SoundType Type { get { return mSoundType; } }
        public Vector2 Epicenter { get { return mEpicenter; } }
    }
}
