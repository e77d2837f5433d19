/*
 * A weapon entity carried by an owner and configured from a WeaponXML template. CreateFromTemplate
 * initializes the entity from its ETL stub and copies stats, scripts and animation names. It also
 * builds a StatMod holding the attack and damage bonuses, and prepares attack collision data. The
 * weapon has no movement physics, only detects collisions, skips GOM updates and defers its
 * collision response to the owner. Shoot spawns a projectile from a cached stub at the weapon's
 * hotspot, with a velocity set by the owner's facing.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;

using Manticore;
using static Manticore.Graphics.DisplayList;
using Manticore.Level;
using Manticore.Objects;
using Manticore.Physics;

using Ramen.Objects.Items;
using Ramen.Objects.System;

namespace Ramen.Objects
{
    public class Weapon : LevelObjectEntity
    {
        public const string DefaultProjectileName = "PRJ_BulletSmall";

        public const string UpAnimation = "Up";
        public const string DownAnimation = "Down";
        public const string RightAnimation = "Right";

        public enum WeaponType
        {
            Pistol,
            MeleeSwing,
            MeleeStab,
        }

        public enum DamageType
        {
            Impact,
            Melee,
            Energy,
        }

        // Internal variables used for logic.
        private WeaponType mWeaponType;
        private DamageType mDamageType;
        private StatMod mStatModification;
        /// <summary>
        /// Holder of the weapon; GetCollisionResponse and the shot direction in Shoot both read
        /// from it.
        /// </summary>
        private GameObject mOwner;
        /// <summary>
        /// Built by SetAttackData with this weapon as SourceEntity.
        /// </summary>
        private CollisionDataEx mAttackData;
        private string mProjectileEntityname;
        private string mDisplayName;
        private string mIdleAnim;
        private string mFireAnim;
        /// <summary>
        /// Both script arrays stay null when the template has no script, and hold one entry per
        /// '\n'-separated line otherwise.
        /// </summary>
        private string[] mOnHitScript;
        private string[] mOnSwingScript;

        // Cache entity projectile pointer.
        private EntityStubXML mProjectileStubCache = null;

        int mBaseAtk;
        int mFireDmg;
        int mFrostDmg;
        int mShadowDmg;
        int mZombieDmg;
        int mGhostDmg;
        int mSkeletonDmg;
        int mPumpkinDmg;
        int mSpeedRating;
        int mBlockRating;
        int mParryRating;
        int mCritRating;
        int mProjectileVelocity;
        bool mEnableFullAuto;
        AttachedEntityAdapter mAdapter;

        /// <summary>
        /// Sets only the name and owner; the weapon has no stub, stats or attack data until
        /// CreateFromTemplate runs.
        /// </summary>
        public Weapon(string name, GameObject owner)
            : base(name)
        {
            mOwner = owner;
        }

        public Weapon(string name, GameObject owner, WeaponXML weaponTemplate, AttachedEntityAdapter adapter)
            : this(name, owner)
        {
            mAdapter = adapter;

            CreateFromTemplate(weaponTemplate);
        }

        /// <summary>
        /// Initialize and InitializeDSM take the ETL stub named by the template before any weapon
        /// field is set. Calling this again re-reads every field from the new template.
        /// </summary>
        public void CreateFromTemplate(WeaponXML weaponTemplate)
        {
            // Set the base entity's commands!
            EntityStubXML stub = ManticoreEngine.ETL.Find(weaponTemplate.ETLName);

            Initialize(stub);
            InitializeDSM(stub);

            // Every weapon made from a template joins the player team.
            mTeam = Globals.PlayerTeam;

            mDisplayName = weaponTemplate.Name;

            mWeaponType = weaponTemplate.WeapType;
            mDamageType = weaponTemplate.DmgType;
            mProjectileEntityname = weaponTemplate.ProjectileName;

            if (weaponTemplate.OnHitScript != null)
            {
                // String.Split('\n') leaves any '\r' at the end of each line when the script uses
                // CRLF line breaks.
                mOnHitScript = weaponTemplate.OnHitScript.Split('\n');
            }

            if (weaponTemplate.OnFireScript != null)
            {
                mOnSwingScript = weaponTemplate.OnFireScript.Split('\n');
            }

            mBaseAtk = weaponTemplate.BaseATK;
            mFireDmg = weaponTemplate.FireDmg;
            mFrostDmg = weaponTemplate.FrostDmg;
            mShadowDmg = weaponTemplate.ShadowDmg;
            mZombieDmg = weaponTemplate.ZombieDmg;
            mSkeletonDmg = weaponTemplate.SkeletonDmg;
            mGhostDmg = weaponTemplate.GhostDmg;
            mPumpkinDmg = weaponTemplate.PumpkinDmg;

            mSpeedRating = weaponTemplate.Speed;
            mBlockRating = weaponTemplate.Block;
            mParryRating = weaponTemplate.Parry;
            mCritRating = weaponTemplate.Crit;

            mProjectileVelocity = weaponTemplate.ProjectileVelocity;
            mEnableFullAuto = weaponTemplate.EnableFullAuto;

            mIdleAnim = weaponTemplate.IdleAnimation;
            mFireAnim = weaponTemplate.FireAnimation;

            // The weapon's hits are flagged as Attack collisions, with the template's force and
            // rotation speed.
            ResponseInfo attackResponse = new ResponseInfo();
            {
                attackResponse.CollisionType = CollisionData.CollisionFlags.Attack;
                attackResponse.Force = weaponTemplate.ResponseForce;
                attackResponse.RotationalSpeed = weaponTemplate.ResponseRotationSpeed;
            }

            // Carries the attack and the seven damage values under the next mod ID from Stats;
            // speed, block, parry and crit ratings are not part of it.
            StatMod statMod = new StatMod();
            {
                statMod.ModID = Stats.NextModID();
                statMod.AtkMod = weaponTemplate.BaseATK;
                statMod.FireDmgMod = weaponTemplate.FireDmg;
                statMod.FrostDmgMod = weaponTemplate.FrostDmg;
                statMod.ShadowDmgMod = weaponTemplate.ShadowDmg;
                statMod.ZombieDmgMod = weaponTemplate.ZombieDmg;
                statMod.SkeletonDmgMod = weaponTemplate.SkeletonDmg;
                statMod.GhostDmgMod = weaponTemplate.GhostDmg;
                statMod.PumpkinDmgMod = weaponTemplate.PumpkinDmg;
            }

            mStatModification = statMod;

            // Culling is disabled before the entity goes into the partitions, so it is never
            // culled from them.
            this.IgnorePartitionCulling = true;
            ManticoreEngine.GOM.AddEntityToPartitions(this);

            this.Sprite.PlayAnimation(DownAnimation);

            NoGOMUpdate = true;

            // Clearing the cache makes the next Shoot look up this template's projectile rather
            // than reuse the previous one.
            mProjectileStubCache = null;
            // With detection-only collision and no movement physics, the weapon does not move or
            // push anything on its own.
            mCollidePhysics.CollisionDetectOnly = true;
            mMovePhysics = null;

            // Attack data starts with an empty DamageInfo.
            SetAttackData(attackResponse, new DamageInfo());
        }

        /// <summary>
        /// Wraps a new CollisionData keyed by this entity's Handle and attaches the response and
        /// damage info, replacing any earlier attack data.
        /// </summary>
        private void SetAttackData(ResponseInfo attackResponse, DamageInfo dmgInfo)
        {
            CollisionData rawData = new CollisionData(this.Handle);
            mAttackData = new CollisionDataEx(rawData);
            mAttackData.SourceEntity = this;
            mAttackData.AttackResponse = attackResponse;
            mAttackData.AttackDmgInfo = dmgInfo;
        }

        /// <summary>
        /// Ignores collisionWith and returns the owner's response, so hits by the weapon react like
        /// hits by its owner.
        /// </summary>
        public override CollisionData GetCollisionResponse(BaseEntity collisionWith)
        {
            return mOwner.Collision.CollisionResponse;
        }

        /// <summary>
        /// The weapon is queued for drawing only when this is called.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);

            ManticoreEngine.Renderer.DisplayList.AddObject(this, RenderLayer);
        }

        /// <summary>
        /// The stub is looked up lazily and cached as a clone. If the ETL has no entry with that
        /// name, nothing is cached, the call returns without firing and the lookup is retried on
        /// the next call.
        /// </summary>
        public void Shoot()
        {
            if (mProjectileStubCache == null)
            {
                if (ManticoreEngine.ETL.Contains(mProjectileEntityname))
                {
                    mProjectileStubCache = ManticoreEngine.ETL.Find(mProjectileEntityname).Clone(); 
                }
            }

            if (mProjectileStubCache == null)
            {
                return;
            }

            float newX = X, newY = Y;

            // When the owner has a sprite, the spawn point is offset by the weapon sprite's
            // current animation hotspot.
            if (mOwner.Sprite != null)
            {
                newX += mSprite.AnimationControl.CurrentHotSpot.X;
                newY += Sprite.AnimationControl.CurrentHotSpot.Y;
            }

            // Each shot clones the cache again, so setting position and name here never changes
            // the cached stub.
            EntityStubXML newProj = mProjectileStubCache.Clone();

            newProj.Position = new Vector2(newX, newY);
            // Shares the running counter of the FN_Shoot command: with the counter at 7 the name
            // is "Shoot!7" and the counter becomes 8.
            newProj.Name = "Shoot!" + Manticore.Objects.System.Commands.FN_Shoot.SpawnNameRunningID++;

            BaseEntity shotProj = ManticoreEngine.GOM.AddEntity(newProj);

            // Left and Up give negative components. Any facing other than Left, Right or Up fires
            // downward, so a velocity of 12 facing Up gives (0, -12).
            if (mOwner.Facing == Direction.Left)
            {
                shotProj.Movement.Velocity = new Vector2(-mProjectileVelocity, 0);
            }
            else if (mOwner.Facing == Direction.Right)
            {
                shotProj.Movement.Velocity = new Vector2(mProjectileVelocity, 0);
            }
            else if (mOwner.Facing == Direction.Up)
            {
                shotProj.Movement.Velocity = new Vector2(0, (-mProjectileVelocity));
            }
            else
            {
                shotProj.Movement.Velocity = new Vector2(0, (mProjectileVelocity));
            }

            // Called after the velocity is set.
            shotProj.Movement.ResetSettingsForProjectiles();
        }

        /// <summary>
        /// Prefers the state machine's IDLE state when one exists and only otherwise plays the
        /// template's idle animation directly.
        /// </summary>
        public void DoIdleState()
        {
            if (mStateMachine.HasState("IDLE"))
            {
                mStateMachine.ChangeState("IDLE");
                return;
            }
            mSprite.PlayAnimation(mIdleAnim);
        }

        public string DisplayName { get { return mDisplayName; } set { mDisplayName = value; } }
        public string[] OnSwingScript { get { return mOnSwingScript; } set { mOnSwingScript = value; } }
        public string[] OnHitScript { get { return mOnHitScript; } set { mOnHitScript = value; } }
        public WeaponType Type { get { return mWeaponType; } set { mWeaponType = value; } }
        public CollisionDataEx AttackData { get { return mAttackData; } set { mAttackData = value; } }
        /// <summary>
        /// Get-only; the StatMod object is replaced only by CreateFromTemplate.
        /// </summary>
        public StatMod StatModification { get { return mStatModification; } }
        public GameObject Owner { get { return mOwner; } set { mOwner = value; } }

        public int BaseAtk { get { return mBaseAtk; } set { mBaseAtk = value; } }
        public int FireDmg { get { return mFireDmg; } set { mFireDmg = value; } }
        public int FrostDmg { get { return mFrostDmg; } set { mFrostDmg = value; } }
        public int ShadowDmg { get { return mShadowDmg; } set { mShadowDmg = value; } }
        public int ZombieDmg { get { return mZombieDmg; } set { mZombieDmg = value; } }
        public int SkeletonDmg { get { return mSkeletonDmg; } set { mSkeletonDmg = value; } }
        public int GhostDmg { get { return mGhostDmg; } set { mGhostDmg = value; } }
        public int PumpkinDmg { get { return mPumpkinDmg; } set { mPumpkinDmg = value; } }
        public int Speed { get { return mSpeedRating; } set { mSpeedRating = value; } }
        public int Block { get { return mBlockRating; } set { mBlockRating = value; } }
        public int Parry { get { return mParryRating; } set { mParryRating = value; } }
        public int Crit { get { return mCritRating; } set { mCritRating = value; } }
        public int ProjectileVelocity { get { return mProjectileVelocity; } set { mProjectileVelocity = value; } }
        public bool EnableFullAuto { get { return mEnableFullAuto; } set { mEnableFullAuto = value; } }
    }
}
