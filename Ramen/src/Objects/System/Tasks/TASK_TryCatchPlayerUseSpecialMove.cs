/*
 * A chase task in which an actor pursues a player while running a named special move, built on the
 * move-to-point task. Initialize keeps the player from args[2], replaces that slot with the
 * player's position for the base task, and creates the special move from the name in args[5]. Each
 * Update first picks a route-change cooldown tier from how many actors there were last frame. It
 * then advances the special move, chases the player by queuing new routes, or gives up once the
 * actor's CaptureSpirit runs out.
 */
using System;
using Manticore.Objects;
using Manticore.Level;
using Manticore;
using Manticore.Graphics;
using Manticore.Objects.System.Tasks;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Tasks
{
    public class TASK_TryCatchPlayerUseSpecialMove : TASK_MoveToPoint
    {
        enum RouteChangeCoolDownRates
        {
            Light,
            Medium,
            Heavy
        }

        private const string PN_GiveUpSoundName = "GiveUpSound";
        private TimeSpan mDefaultFluteInterval = TimeSpan.FromSeconds(3);
        private TimeSpan mFluteInterval = TimeSpan.FromSeconds(3);
        private SpecialMove mSpecialMove;
        private PlayerEntity mTarget;
        /// <summary>
        /// Counts down by elapsed game time between route changes; a new route is queued only once
        /// it drops below zero or when the cooldown is bypassed.
        /// </summary>
        TimeSpan mRouteChangeCoolDown = TimeSpan.FromMilliseconds(routeChangeCoolDownHeavy);
        private const float routeChangeCoolDownHeavy = 400;
        private const float routeChangeCoolDownMed = 100;
        private const float routeChangeCoolDownLight = 50;
        private const float FluteDistance = 300;

        /// <summary>
        /// Chosen on every Update by OptimizeRouteCooldownBasedOnTraffic, but applied only when the
        /// cooldown timer is reset.
        /// </summary>
        RouteChangeCoolDownRates mNextCoolDownRate = RouteChangeCoolDownRates.Heavy;

        /// <summary>
        /// With the next field, records the actor's position when PerformMove first reports true,
        /// so the chase can later tell whether the actor moved during the move.
        /// </summary>
        bool m_SpecialMoveStarted = false;
        Vector2 mPositionAtSpecialMoveStart = Vector2.Zero;

        public TASK_TryCatchPlayerUseSpecialMove(EntityHandle host)
            : base(host)
        {
            mFluteInterval = TimeSpan.FromSeconds(3);
            mInterruptable = false;
        }

        public override void Initialize(object[] args)
        {
            // Get the player
            PlayerEntity player = args[2] as PlayerEntity;

            if (player == null)
            {
                // Thrown before any state is set, so a failed Initialize leaves mTarget and the
                // special move unset.
                throw new ArgumentException("Task SatyrTryToCatchPlayer was not given a player to catch.");
            }
            mTarget = player;
            // The base move-to-point task expects a position in this slot, so the entity is
            // swapped out after being kept in mTarget.
            args[2] = player.Position;

            string specialMoveName = args[5] as string;

            bool shouldSpecialMoveUpdate = !ManticoreEngine.Renderer.DoNotUpdateRenderTarget;

            // Pick up the special move via name
			SpecialMoveFactory smf = SpecialMoveFactory.Instance();
            this.mSpecialMove = smf.CreateMove(specialMoveName, player);
            // The move is created and initialized before base.Initialize runs with the rewritten
            // args.
            this.mSpecialMove.InitializeMove(this, player);

            base.Initialize(args);
        }

        protected override void GetTaskName()
        {
            TaskName = "CATCHPLAYERSPECIALMOVE";
        }

        public override void Update(GameTime gameTime)
        {
            OptimizeRouteCooldownBasedOnTraffic();
            ActorEntity me = mHost.Entity as ActorEntity;
            if (me.CaptureSpirit > TimeSpan.Zero)
            {
                // PerformMove runs every frame while CaptureSpirit is positive; a false result
                // lets the chase and the base movement run this frame, while true skips both.
                bool specialMoveComplete = this.mSpecialMove.PerformMove(gameTime, me);

                // Special move, perform any special move logic
                if (!specialMoveComplete)
                {
                    bool forceRouteChange = false;

                    if (m_SpecialMoveStarted)
                    {
                        // Cleared on the first frame the move reports false, so the displacement
                        // check runs once for each start.
                        m_SpecialMoveStarted = false;

                        Vector2 distance = mPositionAtSpecialMoveStart - me.Position;
                        float playerMovement = distance.LengthSquared();

                        // The squared length is compared with 25, so a displacement of 5 units or
                        // more, such as 3 by 4, forces a route change that ignores the cooldown.
                        if (playerMovement >= 25f)
                        {
                            forceRouteChange = true;
                        }
                    }

                    ChasePlayerDown(me, gameTime.ElapsedGameTime, forceRouteChange);
                    base.Update(gameTime);
                }
                else
                {
                    if (m_SpecialMoveStarted == false)
                    {
                        mPositionAtSpecialMoveStart = me.Position;
                        m_SpecialMoveStarted = true;
                    }
                }
            }
            // Lost Interest in attacking the Player...Return to what you were doing
            else
            {
                // Lets stop whatever this dude was doing
                me.Script_StopTask();

                // Giving up stops the current task, shows a quit emote and moves the state machine
                // to LOOKAROUND; the give-up sound plays only when the entity defines that
                // property.
                me.Emote(Emotion.EmotionType.Quit);
                me.DSM.ChangeState("LOOKAROUND");

                // If the entity has this property, play an audio clip
                if (me.Properties.ContainsProperty(PN_GiveUpSoundName))
                {
                    string soundName = me.Properties[PN_GiveUpSoundName].Content;
                    ManticoreEngine.Sound.PlaySound(soundName);
                }
            }
        }

        private void OptimizeRouteCooldownBasedOnTraffic()
        {
            int countLastFrame = Globals.ActorEntityCountLastFrame;
            
            // Tiers by last frame's actor count: 0 to 2 is Light (50 ms), 3 or 4 is Medium (100
            // ms), and 5 or more, or a negative count, is Heavy (400 ms).
            if (countLastFrame >= 0 && countLastFrame <= 2)
            {
                // This is light
                this.mNextCoolDownRate = RouteChangeCoolDownRates.Light;
            }
            else if (countLastFrame > 2 && countLastFrame < 5)
            {
                // This is medium
                this.mNextCoolDownRate = RouteChangeCoolDownRates.Medium;
            }
            else
            {
                this.mNextCoolDownRate = RouteChangeCoolDownRates.Heavy;
            }
        }

        public void ChasePlayerDown(ActorEntity ent, TimeSpan elapsedGameTime, bool ignoreCoolDown)
        {
            // Switches to ALERT only when not already in it, so the state change is not repeated
            // every frame.
            if (ent.DSM.CurrentState != "ALERT")
            {
                ent.Script_ChangeState("ALERT");
            }

            // The route runs from the actor's current position to the player's current position;
            // the fourth value is the host's MaxMoveVelocityX plus 3, for example 8 when that
            // maximum is 5.
            object[] args = new object[] { Host.Entity, ent.Position, mTarget.Position, Host.Entity.Movement.MaxMoveVelocityX + 3 };
            // A route is queued only when the actor's current task is of this type; otherwise a
            // message is logged and nothing is queued.
            TASK_TryCatchPlayerUseSpecialMove catchTask = ent.GetCurrentTask as TASK_TryCatchPlayerUseSpecialMove;
            if (catchTask != null)
            {
                // Example: at Medium traffic a route is queued and the timer set to 100 ms; at 16
                // ms per frame it falls 84, 68, ... 4, -12, and the next route is queued on the
                // eighth frame.
                if (this.mRouteChangeCoolDown < TimeSpan.Zero || ignoreCoolDown)
                {
                    catchTask.QueueChangeRoute(args, ignoreCoolDown);
                    this.SetRouteChangeCoolDownTimer();
                }
                else
                {
                    this.mRouteChangeCoolDown -= elapsedGameTime;
                }

            }
            else
            {
                ManticoreEngine.Logger.LogMessage(string.Format("Entity: {0} could not investigate sound because a task named moved to Point exist but is notactually a movetopoint task.", ent.Name));
            }
        }

        private void SetRouteChangeCoolDownTimer()
        {
            // The tier picked this frame sets the length of the next wait, not the one just
            // finished.
            if (this.mNextCoolDownRate == RouteChangeCoolDownRates.Heavy)
            {
                this.mRouteChangeCoolDown = TimeSpan.FromMilliseconds(routeChangeCoolDownHeavy);
            }
            else if (this.mNextCoolDownRate == RouteChangeCoolDownRates.Medium)
            {
                this.mRouteChangeCoolDown = TimeSpan.FromMilliseconds(routeChangeCoolDownMed);
            }
            else
            {
                this.mRouteChangeCoolDown = TimeSpan.FromMilliseconds(routeChangeCoolDownLight);
            }
        }
    }
}
