/*
 * Special move that periodically puts a monster to sleep while the player is close, and a sleeping
 * monster cannot bust the player. Each call to PerformMove first lets an ongoing sleep run out,
 * then counts down toward the next sleep. InitializeMove must supply the player first, since the
 * distance check reads that player's position.
 */
using System;
using Ramen.Objects.System.Tasks;
using Ramen.Objects;
using Microsoft.Xna.Framework;
using Manticore;

namespace SpecialMoves
{
    public class Sleep : SpecialMove
    {
        private const float SleepDistance = 300f;
        private TASK_TryCatchPlayerUseSpecialMove mHost;
        private PlayerEntity mTarget;
        /// <summary>
        /// Both timers are reset to this three-second value, so changing it changes the wait
        /// between sleeps and the sleep length together.
        /// </summary>
        private TimeSpan mDefaultSleepInterval = TimeSpan.FromSeconds(3);
        private TimeSpan mSleepInterval = TimeSpan.FromSeconds(3);
        private TimeSpan mSleepAmount = TimeSpan.FromSeconds(3);
        private Vector2 mPositionAtSleepStart = Vector2.Zero;

        private Sleep()
        {
        }

        internal static Sleep Instance()
        {
            return new Sleep();
        }

        public override void InitializeMove(TASK_TryCatchPlayerUseSpecialMove host, PlayerEntity ent)
        {
            mHost = host;
            mTarget = ent;
        }

        /// <summary>
        /// Returns true while the monster is asleep or has just fallen asleep. Otherwise it
        /// restores busting and clears the emote on every call.
        /// </summary>
        public override bool PerformMove(GameTime gameTime, ActorEntity ent)
        {
            if (this.SleepRightAmount(gameTime, ent))
            {
                return true;
            }
            if (this.GoIntoSleepIfRightTime(gameTime, ent))
            {
                return true;
            }

            ent.CanBustPlayer = true;
            ent.Emote(Emotion.EmotionType.None);
            return false;
        }

        /// <summary>
        /// Counts the wait down on every awake call. Once the wait is used up, a player within 300
        /// units puts the monster into SLEEP, while a farther player restarts the three-second
        /// wait. The wait is not reset on falling asleep; instead, SleepRightAmount takes over on
        /// the following calls.
        /// </summary>
        private bool GoIntoSleepIfRightTime(GameTime gameTime, ActorEntity ent)
        {
            mSleepInterval -= gameTime.ElapsedGameTime;
            if (mSleepInterval <= TimeSpan.Zero)
            {
                float dist = Vector2.Distance(mTarget.Position, ent.Position);
                if (dist < SleepDistance)
                {
                    if (ent != null && ent.DSM.CurrentState != "SLEEP")
                    {
                        ent.Script_ChangeState("SLEEP");
                        ent.Emote(Emotion.EmotionType.Sleep);
                        ent.CanBustPlayer = false;
                    }
                    return true;
                }

                mSleepInterval = mDefaultSleepInterval;
                ent.CanBustPlayer = true;
                ent.Emote(Emotion.EmotionType.None);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Acts only while the monster is in SLEEP. The sleep lasts until the remaining time drops
        /// below zero, roughly three seconds plus one frame, because exactly zero still counts as
        /// asleep. When it ends, both timers reset and returning false lets PerformMove restore
        /// busting and clear the emote.
        /// </summary>
        private bool SleepRightAmount(GameTime gameTime, ActorEntity ent)
        {
            if (ent != null && ent.DSM.CurrentState == "SLEEP")
            {
                if (mSleepAmount >= TimeSpan.Zero)
                {
                    ent.Emote(Emotion.EmotionType.Sleep);
                    ent.CanBustPlayer = false;
                    mSleepAmount -= gameTime.ElapsedGameTime;
                    return true;
                }
                else
                {
                    mSleepAmount = mDefaultSleepInterval;
                    mSleepInterval = mDefaultSleepInterval;
                    ent.CanBustPlayer = true;
                    ent.Emote(Emotion.EmotionType.None);
                    return false;
                }
            }
            return false;
        }
    }
}
