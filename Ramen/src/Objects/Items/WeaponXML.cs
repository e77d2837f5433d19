/*
 * Holds one weapon's definition as read or written by XmlSerializer. Each public property maps an
 * XML attribute or element straight onto a private field, with no checks or conversion.
 * ResetToDefault sets a baseline for the name, animations, type, force, description, projectile
 * and script fields. GenerateStatMod turns the attack and per-type damage values into a StatMod.
 * The speed, block, parry, crit, projectile-speed and full-auto values are only stored and exposed
 * here.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Ramen.Objects.System;
using System.Xml.Serialization;

namespace Ramen.Objects.Items
{
    public class WeaponXML
    {
        string mName;
        string mAnimationIdle;
        string mAnimationFire;
        string mETLName;
        Weapon.WeaponType mWeaponType;
        Weapon.DamageType mDamageType;
        string mProjectileName;
        Vector2 mHitForce;
        float mRotationSpeedOnHit;
        string mDescription;
        string mOnFireScript;
        string mOnHitScript;

        // Stat Modifiers
        int mBaseAtk;
        int mFireDmg;
        int mFrostDmg;
        int mShadowDmg;
        int mZombieDmg;
        int mGhostDmg;
        int mSkeletonDmg;
        int mPumpkinDmg;

        int mSpeedRating;
        int mProjectileVelocity;

        // Enable fully automatic shooting when holding button
        bool mEnableFullAuto;

        int mBlockRating;
        int mParryRating;
        int mCritRating;
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. This one sets nothing, so the
        /// fields start at C# defaults (null strings, zero numbers, false) until deserialization or
        /// ResetToDefault fills them.
        /// </summary>
        public WeaponXML()
        {
        }

        /// <summary>
        /// Resets only the identity, animation, type, force, description, projectile and script
        /// fields. The attack, damage, rating, projectile-speed and full-auto fields keep whatever
        /// values they already had, which are zero or false on a new object.
        /// </summary>
        public void ResetToDefault()
        {
            mName = "Untitled Weapon";
            mAnimationIdle = "Idle";
            mAnimationFire = "Fire";
            // A null ETLName is left out when serialized, so a reset weapon is written with no
            // ETLName attribute.
            mETLName = null;
            mWeaponType = Weapon.WeaponType.MeleeSwing;
            mDamageType = Weapon.DamageType.Melee;
            mHitForce = Vector2.Zero;
            mRotationSpeedOnHit = 0;
            mDescription = "Non-descript weapon";
            mProjectileName = "PRJ_BulletSmall";
            // The scripts default to empty strings, unlike ETLName, which defaults to null.
            mOnFireScript = string.Empty;
            mOnHitScript = string.Empty;
        }

        /// <summary>
        /// Builds a new StatMod on every call and takes a fresh ModID from Stats.NextModID each
        /// time. Only BaseATK and the seven per-type damage values are copied; Speed, Block, Parry,
        /// Crit and ProjectileVelocity are not part of the mod. Example: BaseAtk 5 and FireDmg 3,
        /// with nothing else set, give AtkMod 5, FireDmgMod 3 and 0 for every other damage mod.
        /// </summary>
        public StatMod GenerateStatMod()
        {
            return new StatMod() { ModID = Stats.NextModID(),
                                   AtkMod = BaseATK,
                                   FireDmgMod = FireDmg,
                                   FrostDmgMod = FrostDmg,
                                   ShadowDmgMod = ShadowDmg,
                                   ZombieDmgMod = ZombieDmg,
                                   SkeletonDmgMod = SkeletonDmg,
                                   GhostDmgMod = GhostDmg,
                                   PumpkinDmgMod = PumpkinDmg
            };
        }

        /// <summary>
        /// Name, ETLName, IdleAnim and FireAnim are read as attributes on the weapon's own element.
        /// Everything from ProjectileName down is read from child elements.
        /// </summary>
        [XmlAttribute("Name")]
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        // ETL List name for Item to be picked up
        [XmlAttribute("ETLName")]
        public string ETLName
        {
            get { return mETLName; }
            set { mETLName = value; }
        }

        /// <summary>
        /// The XML names differ from the property names here: IdleAnim maps to IdleAnimation and
        /// FireAnim to FireAnimation.
        /// </summary>
        [XmlAttribute("IdleAnim")]
        public string IdleAnimation
        {
            get { return mAnimationIdle; }
            set { mAnimationIdle = value; }
        }

        [XmlAttribute("FireAnim")]
        public string FireAnimation
        {
            get { return mAnimationFire; }
            set { mAnimationFire = value; }
        }

        [XmlElement("ProjectileName")]
        public string ProjectileName
        {
            get { return mProjectileName; }
            set { mProjectileName = value; }
        }

        [XmlElement("Description")]
        public string Description
        {
            get { return mDescription; }
            set { mDescription = value; }
        }

        /// <summary>
        /// XmlSerializer reads enum values by member name, so the element text has to match a
        /// Weapon.WeaponType member exactly.
        /// </summary>
        [XmlElement("WeaponType")]
        public Weapon.WeaponType WeapType
        {
            get { return mWeaponType; }
            set { mWeaponType = value; }
        }

        [XmlElement("DamageType")]
        public Weapon.DamageType DmgType
        {
            get { return mDamageType; }
            set { mDamageType = value; }
        }

        /// <summary>
        /// Written as a Force element that holds the Vector2's X and Y. It is stored in mHitForce
        /// and exposed as ResponseForce.
        /// </summary>
        [XmlElement("Force")]
        public Vector2 ResponseForce
        {
            get { return mHitForce; }
            set { mHitForce = value; }
        }

        [XmlElement("RotSpeed")]
        public float ResponseRotationSpeed
        {
            get { return mRotationSpeedOnHit; }
            set { mRotationSpeedOnHit = value; }
        }

        [XmlElement("BaseAtk")]
        public int BaseATK
        {
            get { return mBaseAtk; }
            set { mBaseAtk = value; }
        }

        [XmlElement("FireDmg")]
        public int FireDmg
        {
            get { return mFireDmg; }
            set { mFireDmg = value; }
        }

        [XmlElement("FrostDmg")]
        public int FrostDmg
        {
            get { return mFrostDmg; }
            set { mFrostDmg = value; }
        }

        [XmlElement("ShadowDmg")]
        public int ShadowDmg
        {
            get { return mShadowDmg; }
            set { mShadowDmg = value; }
        }

        [XmlElement("ZombieDmg")]
        public int ZombieDmg
        {
            get { return mZombieDmg; }
            set { mZombieDmg = value; }
        }

        [XmlElement("SkeletonDmg")]
        public int SkeletonDmg
        {
            get { return mSkeletonDmg; }
            set { mSkeletonDmg = value; }
        }

        [XmlElement("GhostDmg")]
        public int GhostDmg
        {
            get { return mGhostDmg; }
            set { mGhostDmg = value; }
        }

        [XmlElement("PumpkinDmg")]
        public int PumpkinDmg
        {
            get { return mPumpkinDmg; }
            set { mPumpkinDmg = value; }
        }

        /// <summary>
        /// Speed, Block, Parry and Crit are stored in rating fields under shorter XML names, and
        /// none of them feeds GenerateStatMod.
        /// </summary>
        [XmlElement("Speed")]
        public int Speed
        {
            get { return mSpeedRating; }
            set { mSpeedRating = value; }
        }

        [XmlElement("Block")]
        public int Block
        {
            get { return mBlockRating; }
            set { mBlockRating = value; }
        }

        [XmlElement("Parry")]
        public int Parry
        {
            get { return mParryRating; }
            set { mParryRating = value; }
        }

        [XmlElement("Crit")]
        public int Crit
        {
            get { return mCritRating; }
            set { mCritRating = value; }
        }

        // Projectile Velocity Magnitude
        [XmlElement("ProjectileSpeed")]
        public int ProjectileVelocity
        {
            get { return mProjectileVelocity; }
            set { mProjectileVelocity = value; }
        }

        /// <summary>
        /// ResetToDefault leaves this flag alone, so it stays false unless the XML sets it.
        /// </summary>
        [XmlElement("EnableFullAuto")]
        public bool EnableFullAuto
        {
            get { return mEnableFullAuto; }
            set { mEnableFullAuto = value; }
        }

        // OnHit script
        [XmlElement("OnHitScript")]
        public string OnHitScript
        {
            get { return mOnHitScript; }
            set { mOnHitScript = value; }
        }

        // OnFire script
        [XmlElement("OnFireScript")]
        public string OnFireScript
        {
            get { return mOnFireScript; }
            set { mOnFireScript = value; }
        }

    } // End of Class
} // End of Namespace
