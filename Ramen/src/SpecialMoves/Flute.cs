using System;
using Manticore;
using Ramen;
using Ramen.Objects;
using Microsoft.Xna.Framework;
using Ramen.Objects.System.Tasks;
using static Ramen.Objects.Emotion;

namespace SpecialMoves
{
    /// <summary>
    /// Flute special move: once its cooldown runs out and the target is within range, the actor
    /// plays the flute and stuns the player, then hands control back to the host.
    /// </summary>
    public class Flute : SpecialMove
    {
        private const float FluteDistance = 300f;
        private TimeSpan mDefaultFluteInterval = TimeSpan.FromSeconds(3);
        private TimeSpan mFluteInterval = TimeSpan.FromSeconds(3);
        private TimeSpan mElapsedFluteTime;
        private TASK_TryCatchPlayerUseSpecialMove mHost;
        private PlayerEntity mTarget;

        private Flute()
        {
        }

        public static Flute Instance()
        {
            return new Flute();
        }

        public override void InitializeMove(TASK_TryCatchPlayerUseSpecialMove host, PlayerEntity player)
        {
            mHost = host;
            mTarget = player;
        }

        /// <summary>
        /// This special move will play a flute for a duration. Effectively stunning the player while doing it.
        /// </summary>
        public override bool PerformMove(GameTime gameTime, ActorEntity ent)
        {
            // The cooldown counts down every frame, and the play time counts up in parallel. The
            // play time is only meaningful after it is reset when the flute starts.
            mFluteInterval = mFluteInterval - gameTime.ElapsedGameTime;
            mElapsedFluteTime += gameTime.ElapsedGameTime;

            // Until the cooldown reaches zero the move reports false, so the host keeps doing
            // whatever else it was doing.
            if (mFluteInterval <= TimeSpan.Zero)
            {
                float distanceToPlayer =
                    Vector2.Distance(mTarget.Position, ent.Position);

                // Actor is close enough to the player to begin flute
                if (distanceToPlayer < Flute.FluteDistance)
                {
                    // We have been playing the flute for X time. We're done.
                    if (mElapsedFluteTime >= TimeSpan.FromMilliseconds(2100) && ent.DSM.CurrentState == "FLUTE")
                    {
                        // Re-arm the 3 s cooldown before handing back, so the next use waits the
                        // full interval again.
                        mFluteInterval = mDefaultFluteInterval;
                        ent.Emote(EmotionType.None);
                        mHost.GoToMove();
                    }
                    // Actor is not yet playing the flute, so play it!
                    else if (ent != null && ent.DSM.CurrentState != "FLUTE")
                    {
                        // The 2650 ms stun outlasts the 2100 ms play time, so the player is still
                        // stunned when the actor finishes.
                        ent.Script_ChangeState("FLUTE");
                        ent.Emote(EmotionType.Music);
                        mTarget.StunPlayer(2650);
                        mElapsedFluteTime = TimeSpan.Zero;
                        ManticoreEngine.Sound.PlaySound("Goatman_flute");
                    }
                    else if(ent.DSM.CurrentState != "FLUTE") // Actor is chasing down the player while it's timing out flute
                    {
                        // This branch needs the state to be not "FLUTE", but the branch above has
                        // already taken every such case. It is therefore never reached.
                        mFluteInterval = mDefaultFluteInterval;
                        // If the distance is far enough, have the actor chase down the player.
                        mHost.ChasePlayerDown(ent, gameTime.ElapsedGameTime, false);
                    }

                    // True while in range and past the cooldown, even when nothing changed this
                    // frame.
                    return true;
                }
            }

            return false;
        }

    }
}
