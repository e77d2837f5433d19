/*
 * Drives an enemy actor that is set up from editor property entries. It watches for players
 * through a sight cone and a line of sight, reacts to sound events, runs at most one scripted task
 * at a time and busts players who are close by. ApplyPropertySettings reads the subtype, cone
 * size, walk and capture speeds, busting settings and the capture timer. The patrol path is parsed
 * later, from Update, because turning cells into positions needs the current level's width. Each
 * Update runs the sight check first, which can call GoIntoAlert to switch to ALERT, then advances
 * the current task, then passes the sight result to TryToBustPlayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Manticore;
using Manticore.Physics;
using Manticore.Objects;
using Manticore.Objects.System;

using Ramen.Objects.System;
using Ramen.Objects.System.Tasks;

namespace Ramen.Objects
{
    public class ActorEntity : LevelObjectEntity
    {
        /// <summary>
        /// Parsed from the SUBTYPE property. The subtype also feeds damage resolution in
        /// ApplyDamage and the kill event in Script_Kill.
        /// </summary>
        public enum SubType
        {
            None = 0,
            Zombie,
            Skeleton,
            Ghost,
            Pumpkin
        }
        public const string GlobalAlertStateVar = "$g_IsInAlert";
        //------------------------------
        public const string PN_ACTORSUBTYPE = "SUBTYPE";
        public const string PN_CANBUST = "CANBUST";//bool
        public const string PN_BUSTRADIUS = "BUSTRADIUS";
        /// <summary>
        /// SetPatrolPath reads each comma-separated entry as one cell index, not as x,y pairs.
        /// </summary>
        public const string PN_PATROLPATH = "PATROLPATH";//2d comma add list (x,y,x,y,x,y)
        public const string PN_CONESIZE = "CONESIZE";//this points to an enum, tiny/small/medium/large
        public const string PN_CAPTURESPIRIT = "CAPTURESPIRIT";
        public const string PN_CAPTURESPEEDX = "CAPTURESPEEDX";
        public const string PN_CAPTURESPEEDY = "CAPTURESPEEDY";
        //------------------------------
        public const int DefaultSoundCooldown = 300;//ms
        /// <summary>
        /// Bust distance in world units. It is the constructor default, and it is also used when
        /// CANBUST is true but BUSTRADIUS is missing or unreadable.
        /// </summary>
        public const int BustedRadius = 64;

        /// <summary>
        /// These state names are compared as exact strings against the state machines'
        /// CurrentState, so their spelling must match the states used.
        /// </summary>
        public const string InvestigateSoundStateName = "INVESTIGATESOUND";
        public const string AlertStateName = "ALERT";
        public const string FluteState = "FLUTE";
        public const string SleepState = "SLEEP";

        //------------------------------
        protected Task mCurrentTask;
        //Timespans
        private TimeSpan mCaptureSpirit = TimeSpan.FromSeconds(2);

        //Entity Properties (setup with properties in Ent Editor)
        protected SubType mSubType;
        //walk speed
        private Vector2 mWalkSpeed;
        //capture speed
        private Vector2 mCaptureSpeed;

        //Our Line of sight instance
        protected LineOfSight mLOS;
        //Our sight cone
        protected SightVolume mSightVolume;
        /// <summary>
        /// Sound events are accepted only while this is zero.
        /// </summary>
        protected int mSoundCooldownTimer;
        /// <summary>
        /// Set when a sound event is accepted. It keeps that value until the next accepted sound or
        /// until something assigns LastHeardSound.
        /// </summary>
        protected SoundEvent mLastHeardSound;
        protected bool mCanHear;

        /// <summary>
        /// Filled once by SetPatrolPath with the centre of each listed cell. Once the list is
        /// non-empty, including a list assigned through PatrolPath, no further parsing happens.
        /// </summary>
        private List<Vector2> mPatrolPath;
        //Busting stuffz
        private int mBustRadius;
        private bool mCanBustPlayer;
        /// <summary>
        /// When true, Update skips the sight check entirely. The actor then neither enters alert by
        /// sight nor reports the player as seen to TryToBustPlayer.
        /// </summary>
        protected bool mIsAlert;

        //Emotion
        private TimeSpan mEmoticonLength = TimeSpan.FromSeconds(1);

        //
        // constructors
        //

        public ActorEntity(string name) : base(name) 
        {
            mCurrentTask = null;
            mSubType = SubType.None;
            // The line of sight starts from this actor's handle with an empty target.
            mLOS = new LineOfSight(this.Handle, EntityHandle.Empty);
            // Stays null unless CONESIZE is present. While null, sight detection in Update is off
            // and Dispose has no volume to release.
            mSightVolume = null;
            mIsAlert = false;
            mSoundCooldownTimer = 0;
            mLastHeardSound = null;

            mPatrolPath = new List<Vector2>();

            // Actors can bust by default; a CANBUST property can turn this off.
            mCanBustPlayer = true;
            mBustRadius = BustedRadius;

            mCanHear = true;
        }
        
        //
        // methods
        //

        public override void Initialize(Manticore.Level.EntityStubXML xmlData)
        {
            base.Initialize(xmlData);
        }

        /// <summary>
        /// ResetCaptureSpirit runs at the end, so the timer starts from CAPTURESPIRIT or from its
        /// default once all other properties are read.
        /// </summary>
        public override void ApplyPropertySettings()
        {
            //Call base
            base.ApplyPropertySettings();

            if (mProperties.ContainsProperty(PN_ACTORSUBTYPE))
            {
                try
                {
                    // The parse ignores case, so "zombie" and "ZOMBIE" both give Zombie.
                    // Enum.Parse also accepts numeric text, so "2" gives Skeleton. A name that is
                    // not in the enum throws, and the catch falls back to None.
                    mSubType = (SubType)Enum.Parse(typeof(SubType), mProperties[PN_ACTORSUBTYPE].Content, true);
                }
                catch
                {
                    mSubType = SubType.None;
                }
            }

            //SightPropertySearch
            if (mProperties.ContainsProperty(PN_CONESIZE))
            {
                SightVolume.ConeSize size;
                try
                {
                    size = (SightVolume.ConeSize)Enum.Parse(typeof(SightVolume.ConeSize),
                        mProperties[PN_CONESIZE].Content, true);
                }
                catch
                {
                    // An unreadable cone size falls back to Small instead of skipping the cone, so
                    // any CONESIZE entry gives the actor sight.
                    size = SightVolume.ConeSize.Small;
                }

                // The volume is built from the actor's name and handle and then attached, so it
                // moves with the actor.
                mSightVolume = new SightVolume(Name);
                mSightVolume.Initialize(size, this.Handle);

                //Attach the volume directly to us
                AttachEntity(mSightVolume, true);
            }

            //Search for speed in property bag
            if (mProperties.ContainsProperty("MoveSpeedX") && mProperties.ContainsProperty("MoveSpeedY"))
            {
                // Both X and Y must be present. Otherwise mWalkSpeed stays zero and
                // GoToWalkingSpeed leaves the movement limit alone.
                float moveSpeedX = mProperties["MoveSpeedX"].Number;
                float moveSpeedY = mProperties["MoveSpeedY"].Number;
                mWalkSpeed = new Vector2(moveSpeedX, moveSpeedY);
            }

            //Search for capture speed in property bag
            if (mProperties.ContainsProperty(PN_CAPTURESPEEDX) && mProperties.ContainsProperty(PN_CAPTURESPEEDY))
            {
                // Same rule for the capture speed: without both entries it stays zero and
                // GoToCaptureSpeed does nothing.
                float moveSpeedX = mProperties[PN_CAPTURESPEEDX].Number;
                float moveSpeedY = mProperties[PN_CAPTURESPEEDY].Number;
                mCaptureSpeed = new Vector2(moveSpeedX, moveSpeedY);
            }

            //Search XML for busting props
            CheckEntityXmlForBustingProps();

            ResetCaptureSpirit();
        }

        
        /// <summary>
        /// With no CANBUST entry the constructor defaults stay: the actor can bust, with a radius
        /// of 64. Boolean.Parse accepts "true" or "false" in any case, and any other text disables
        /// busting. BUSTRADIUS is read only when busting is enabled.
        /// </summary>
        private void CheckEntityXmlForBustingProps()
        {
            if (mProperties.ContainsProperty(PN_CANBUST))
            {
                try { 
                    mCanBustPlayer = Boolean.Parse(mProperties[PN_CANBUST].Content); 
                }
                catch { 
                    mCanBustPlayer = false; 
                }
                
                if (mCanBustPlayer)
                {
                    if (mProperties.ContainsProperty(PN_BUSTRADIUS))
                    {
                        try { 
                            mBustRadius = mProperties[PN_BUSTRADIUS].Number; 
                        }
                        catch 
                        {
                            mBustRadius = BustedRadius;
                        }
                    } 
                    else
                    {
                        mBustRadius = BustedRadius;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every Update but parses only while the path is empty. Any entry that is not a
        /// number throws. The catch block then rethrows with the same message, so bad patrol data
        /// surfaces as an exception out of Update.
        /// </summary>
        private void SetPatrolPath()
        {
            if (mProperties.ContainsProperty(PN_PATROLPATH))
            {
                if (mPatrolPath == null || mPatrolPath.Count == 0)
                {
                    try
                    {
                        String posStr = mProperties[PN_PATROLPATH].Content;
                        if (!String.IsNullOrEmpty(posStr))
                        {
                            String[] numbers = posStr.Split(new char[] { ',' });

                            foreach (String num in numbers)
                            {
                                int value = -1;
                                if (!XBoxSimpleTypeHelpers.Int32.TryParse(num, out value))
                                {
                                    throw new Exception("Invalid Property Table entry for patrol points.");
                                }

                                int numWidthInCells = ManticoreEngine.GOM.CurrentLevel.PixelWidth / Manticore.Globals.CellSize;
                                int numHeightInCells = ManticoreEngine.GOM.CurrentLevel.PixelHeight / Manticore.Globals.CellSize;
                                // Cell indices run row by row. For example, in a 640-pixel-wide
                                // level with a cell size of 32 there are 20 cells per row, so
                                // index 45 gives row 2 and column 5.
                                int row = value / numWidthInCells;
                                int col = value - row * numWidthInCells;
                                Vector2 pos = new Vector2(col * Manticore.Globals.CellSize, row * Manticore.Globals.CellSize);
                                // Adds half a cell so the point sits at the cell's centre. In the
                                // example above the result is (176, 80) instead of the corner at
                                // (160, 64).
                                pos.X += Manticore.Globals.CellSize / 2;
                                pos.Y += Manticore.Globals.CellSize / 2;

                                mPatrolPath.Add(pos);
                            }
                        }
                    }
                    catch
                    {
                        throw new Exception("Invalid Property Table entry for patrol points.");
                    }
                }
            }
        }

        //Public stuff
        public override void Dispose()
        {
            // The sight volume exists only when CONESIZE was set, hence the null check.
            if (mSightVolume != null)
            {
                mSightVolume.Dispose();
            }

            base.Dispose();
        }

        /// <summary>
        /// Empty override, so no attack response is applied to this actor.
        /// </summary>
        protected override void ApplyAttackResponse(CollisionDataEx data)
        {
        }

        public override void Script_Kill()
        {
            base.Script_Kill();

            // Reports the kill to the primary session's mission after the base kill has run. It
            // passes the name, entity type and subtype text, such as "Zombie".
            GameSession.Instance().GetPrimarySession().Mission.RegisterKillEvent(
                this.Name, this.EntityType, this.ActorSubType.ToString());
        }

        public override void Script_ExecuteTask(string taskName, object[] args)
        {
            // An unknown task name gives null. In that case the current task is cleared, whether
            // or not it was interruptable.
            Task task = RamenNinjaTaskFactory.Instance().GetTask(taskName, args);
            if (task != null)
            {
                AddNewTask(task);
            }
            else
            {
                FreeTask();
            }
        }

        /// <summary>
        /// If the current task cannot be interrupted, the new task is dropped without being
        /// started. Otherwise the old task is replaced without StopTask being called on it.
        /// </summary>
        private void AddNewTask(Task t)
        {
            //Set the new task
            if (mCurrentTask == null || mCurrentTask.Interruptable)
            {
                mCurrentTask = t;
                mCurrentTask.StartTask();
            }    
        }

        private void FreeTask()
        {
            mCurrentTask = null;
        }

        /// <summary>
        /// The work below runs only while the actor is not marked for deletion, but base.Update
        /// still runs on every call. Order per frame: debug counter, patrol path, capture timer,
        /// sight check, task update, bust check.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!mMarkedForDeletion)
            {
                //inject debug info
                if (!Globals.DisplayedActorEntitySet.ContainsKey(this.Name))
                {
                    Globals.DisplayedActorEntitySet.Add(this.Name, 1);
                }
                else
                {
                    Globals.DisplayedActorEntitySet[this.Name] = Globals.DisplayedActorEntitySet[this.Name] + 1;
                }

                String debugString = String.Format("Capture Spirit: {0} \r\n", mCaptureSpirit);

                //See if we can set our patrol path from the EntityEditor Properties
                SetPatrolPath();

                // The capture timer drains only while DSM.CurrentState is ALERT. GoIntoAlert
                // refills it each time the player is seen again.
                if (DSM.CurrentState == AlertStateName)
                {
                    mCaptureSpirit -= gameTime.ElapsedGameTime;
                }

                bool seePlayer = false;

                if (!mIsAlert)
                {
                    // The player counts as seen only if all of these hold: a sight volume exists,
                    // the current mount vector has a bounding box, the target exists, the target
                    // overlaps the volume and CanSeeTarget returns true.
                    if (mSightVolume != null)
                    {
                        if (mSprite.AnimationControl.CurrentMountVector.BoundingBox != null)
                        {
                            EntityHandle target = mLOS.Target;
                            if (target.EntityExists)
                            {
                                if (mSightVolume.IsOverlappingVolume(mLOS.Target.Entity))
                                {
                                    if (mLOS.CanSeeTarget())
                                    {
                                        // GoIntoAlert always returns true, so reaching this line
                                        // marks the player as seen.
                                        seePlayer = GoIntoAlert(seePlayer);
                                    }
                                }
                            }
                        }
                    }
                }

                //Execute current tasks
                if (mCurrentTask != null && !mCurrentTask.Paused)
                {
                    // A completed task is released on the next update after it finishes. A paused
                    // task is neither updated nor released.
                    if (!mCurrentTask.IsTaskComplete)
                    {
                        mCurrentTask.Update(gameTime);
                    }
                    else
                    {
                        FreeTask();
                    }
                }

                // Runs even when the sight check was skipped; seePlayer is then false and no bust
                // happens.
                TryToBustPlayer(seePlayer);

                debugString += String.Format("Can See Player: {0} \r\n", seePlayer);
                if (mLastHeardSound != null)
                {
                    debugString += String.Format("Last Head Player at: {0},{1}",
                        mLastHeardSound.Epicenter.X, mLastHeardSound.Epicenter.Y);
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// The incoming value is ignored and true is always returned. Score, sound, always-active
        /// registration, emote and state change happen only when no special move is active and DSM
        /// is not already in ALERT. The capture timer is refilled on every call, so repeated
        /// sightings keep it full.
        /// </summary>
        public bool GoIntoAlert(bool seePlayer)
        {
            seePlayer = true;
            if (!SpecialMove.IsSpecialMove(mStateMachine.CurrentState) && 
                 DSM.CurrentState != AlertStateName)
            {
                //update score
                foreach (PlayerEntity player in ManticoreEngine.GOM.Players)
                {
                    player.PlayerScore.AlertEvents++;
                }
                ManticoreEngine.Sound.PlaySound("ninjaSpotted");

                ManticoreEngine.GOM.AddToAlwaysActiveList(this);
                Emote(Emotion.EmotionType.Alert, mEmoticonLength);
                mStateMachine.ChangeState(AlertStateName, true);                                          
            }

            ResetCaptureSpirit();
            return seePlayer;
        }

        /// <summary>
        /// A bust needs all of these: busting enabled, distance at most mBustRadius, the state
        /// machine in ALERT, and the sight check passed this frame. With radius 64, a player 50
        /// units away is busted and one 70 away is not. The single sight flag applies to every
        /// player in range.
        /// </summary>
        private void TryToBustPlayer(bool playerInSights)
        {
            if (mCanBustPlayer)
            {                
                foreach (PlayerEntity p in ManticoreEngine.GOM.Players)
                {
                    float dist = Vector2.Distance(p.Position, this.Position);
                    if (dist <= mBustRadius && mStateMachine.CurrentState == AlertStateName)
                    {
                        if (playerInSights)
                        {
                            p.BustPlayer();
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Without CAPTURESPIRIT the timer is refilled to its default of 2 seconds.
        /// </summary>
        private void ResetCaptureSpirit()
        {
            // The number is read as seconds, so 3.5 gives a 3.5-second timer.
            if (mProperties.ContainsProperty(PN_CAPTURESPIRIT))
            {
                TableData data = mProperties[PN_CAPTURESPIRIT];
                mCaptureSpirit = TimeSpan.FromSeconds(data.Number);
            }
            else
            {
                mCaptureSpirit = TimeSpan.FromSeconds(2);
            }
        }

        /// <summary>
        /// Crit is resolved from both stat sets; the source's stats are null when there is no
        /// source. Damage is then resolved with the subtype. A crit doubles the damage, so 7
        /// becomes 14 and the floater shows "14!". HP always drops by the final value, whether or
        /// not text is shown.
        /// </summary>
        protected override void ApplyDamage(DamageInfo dmgInfo, GameObject src)
        {
            Stats srcStats = null;

            if (src != null)
            {
                srcStats = src.EntityStats;
            }
            bool isCrit = DamageSolver.ResolveCritEvent(mStats, srcStats);
            int value = DamageSolver.ResolveDamageWithSubType(mStats, dmgInfo, this.mSubType);

            string val = string.Empty;

            if (isCrit)
            {
                value *= 2;
                val = String.Format("{0}!", value);
            }
            else
            {
                val = value.ToString();
            }

            mStats.OffsetHP(-value);

            if (mShowDamageText)
            {
                TextObject floater = TextFactory.Instance().CreateFloaterText(val,
                    this.Position, Color.Red);

                Globals.HUDManager.AddText(floater, HUDManager.TextChannel.World);
            }
        }


        //Script commands
        //----------------

        public override string Script_CurrentState
        {
            // Reports DSM's state rather than mStateMachine's.
            get { return DSM.CurrentState; }
        }
        
        /// <summary>
        /// Pausing only sets a flag that Update checks, while resuming calls ResumeTask on the task
        /// itself.
        /// </summary>
        public override void Script_PauseTask()
        {
            //Executes pause on current task
            if (mCurrentTask != null)
            {
                mCurrentTask.Paused = true;
            }
        }

        public override void Script_ResumeTask()
        {
            //Executes resume on current task
            if (mCurrentTask != null)
            {
                mCurrentTask.ResumeTask();
            }
        }

        /// <summary>
        /// The task stays assigned after this call; Update releases it only once IsTaskComplete is
        /// true.
        /// </summary>
        public override void Script_StopTask()
        {
            //Executes stop on current task
            if (mCurrentTask != null)
            {
                mCurrentTask.StopTask();
            }
        }

        /// <summary>
        /// Facing follows the axis with the larger speed: (-3, 1) faces Left and (1, 4) faces Down.
        /// When both sizes are equal, including a zero velocity, the previous intended direction is
        /// kept.
        /// </summary>
        public override void Script_Move(Vector2 velocity)
        {
            base.Script_Move(velocity);

            float absVelX = Math.Abs(velocity.X);
            float absVelY = Math.Abs(velocity.Y);

            //Handles direction fixing while scripting
            if (absVelX > absVelY)
            {
                if (velocity.X < 0)
                {
                    mIntendedDirection = Direction.Left;
                }
                else
                {
                    mIntendedDirection = Direction.Right;
                }
            }
            else if (absVelX < absVelY)
            {
                if (velocity.Y < 0)
                {
                    mIntendedDirection = Direction.Up;
                }
                else
                {
                    mIntendedDirection = Direction.Down;
                }
            }

        }

        /// <summary>
        /// A zero walk speed means the MoveSpeed properties were not both set, so the movement
        /// limit is left as it is. Actors whose entity type is MONSTER_SecurityGuard walk 1.5 times
        /// faster, so (2, 2) becomes (3, 3).
        /// </summary>
        public void GoToWalkingSpeed()
        {
            if (mWalkSpeed != Vector2.Zero)
            {
                if (EntityType == "MONSTER_SecurityGuard")
                {
                    this.mMovePhysics.MaxMoveVelocity = Vector2.Multiply(mWalkSpeed, 1.5f);
                }
                else
                {
                    this.mMovePhysics.MaxMoveVelocity = mWalkSpeed;
                }
            }
        }

        /// <summary>
        /// Likewise, a zero capture speed leaves the current movement limit untouched.
        /// </summary>
        public void GoToCaptureSpeed()
        {
            if (mCaptureSpeed != Vector2.Zero)
            {
                this.mMovePhysics.MaxMoveVelocity = mCaptureSpeed;
            }
        }

        /// <summary>
        /// A sound is taken only if hearing is on, the cooldown is zero, the actor is neither
        /// investigating nor alert, and its task is not CATCHPLAYERSPECIALMOVE. A suspicious noise
        /// shows an emote and switches to investigate. An alarming noise switches to ALERT without
        /// GoIntoAlert's score, sound or emote. Any other type is stored without a state change.
        /// </summary>
        public virtual void Script_ReceiveSoundEvent(SoundEvent e)
        {
            if (mCanHear && mSoundCooldownTimer == 0)
            {
                if (this.mStateMachine.CurrentState != ActorEntity.InvestigateSoundStateName &&
                    this.mStateMachine.CurrentState != ActorEntity.AlertStateName)
                {
                    if (this.mCurrentTask == null || this.mCurrentTask.TaskName != "CATCHPLAYERSPECIALMOVE")
                    {
                        mLastHeardSound = e;

                        if (e.Type == SoundEvent.SoundType.SuspiciousNoise)
                        {
                            Emote(Emotion.EmotionType.Suspicious, mEmoticonLength);
                            mStateMachine.ChangeState(ActorEntity.InvestigateSoundStateName);
                        }
                        else if (e.Type == SoundEvent.SoundType.AlarmingNoise)
                        {
                            mStateMachine.ChangeState(ActorEntity.AlertStateName, false);
                        }
                    }
                }
            }
        }

        //accessors
        public override bool Script_IsExecutingTask
        {
            get 
            {
                // A completed task that Update has not yet released already counts as not
                // executing.
                return mCurrentTask != null && !mCurrentTask.IsTaskComplete;
            }
        }

        public Task GetCurrentTask
        {
            get { return mCurrentTask; }
        }

        public SubType ActorSubType
        {
            get { return mSubType; }
        }
        
        public LineOfSight LOS
        {
            get { return mLOS; }
        }

        public SightVolume SightCone
        {
            get { return mSightVolume; }
        }

        public SoundEvent LastHeardSound
        {
            get { return mLastHeardSound; }
            set { mLastHeardSound = value; }
        }

        public bool CanHearSound
        {
            get { return mCanHear; }
            set { mCanHear = value; }
        }

        /// <summary>
        /// Assigning here bypasses AddNewTask, so the task is neither checked for interruptability
        /// nor started.
        /// </summary>
        public Task CurrentTask
        {
            get { return mCurrentTask; }
            set { mCurrentTask = value; }
        }

        public bool CanBustPlayer
        {
            get { return mCanBustPlayer; }
            set { mCanBustPlayer = value; }
        }

        public List<Vector2> PatrolPath
        {
            get { return mPatrolPath; }
            set { mPatrolPath = value; }
        }

        public Vector2 CaptureSpeed
        {
            get { return mCaptureSpeed; }
            set { mCaptureSpeed = value; }
        }

        public Vector2 WalkSpeed
        {
            get { return mWalkSpeed; }
            set { mWalkSpeed = value; }
        }

        /// <summary>
        /// The next GoIntoAlert or ApplyPropertySettings overwrites a value set here.
        /// </summary>
        public TimeSpan CaptureSpirit
        {
            get { return mCaptureSpirit; }
            set { mCaptureSpirit = value; }
        }

        public bool IsAlert
        {
            get { return mIsAlert; }
            set { mIsAlert = value; }
        }
    }
}
