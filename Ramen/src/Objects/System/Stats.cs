/*
 * Keeps an object's stats as base values plus a list of StatMods that stack on top of them. Each
 * stat property returns its base value plus the matching field of mComputedTotal. ComputeTotals
 * rebuilds that total from the mod list whenever AddMod, RemoveMod, ResetMods or Clone changes it.
 * Current HP and MP are stored separately and capped by MaxHP and MaxMP when they are written. The
 * static NextModID counter gives out increasing IDs that AddMod uses to reject duplicate mods.
 */
using System.Collections.Generic;
using System.Linq;
using Manticore;
using Manticore.Objects.System;

namespace Ramen.Objects.System
{
    /// <summary>
    /// Represents a statistics class that holds data about the attributes of an object
    /// HP is a special case because it can never be raised above the MaxHP
    /// </summary>
    public class Stats
    {

        #region Class Data Members

        /// <summary>
        /// String names, one for each stat property further down.
        /// </summary>
        public const string PN_HP = "HP";
        public const string PN_MP = "MP";
        public const string PN_MAXHP = "MAXHP";
        public const string PN_MAXMP = "MAXMP";
        public const string PN_ATK = "ATK";
        public const string PN_DEF = "DEF";
        public const string PN_CRIT = "CRIT";
        public const string PN_PARRY = "PARRY";
        public const string PN_FIREDMG = "FIREDMG";
        public const string PN_FROSTDMG = "FROSTDMG";
        public const string PN_SHADOWDMG = "SHADOWDMG";
        public const string PN_ZOMBIEDMG = "ZOMBIEDMG";
        public const string PN_SKELETONDMG = "SKELETONDMG";
        public const string PN_GHOSTDMG = "GHOSTDMG"; 
        public const string PN_PUMPKINDMG = "PUMPKINDMG";
        public const string PN_FIREDEF = "FIREDEF";
        public const string PN_FROSTDEF = "FROSTDEF";
        public const string PN_SHADOWDEF = "SHADOWDEF";

        #endregion

        #region Class Properties

        /// <summary>
        /// Pre-increments the counter, so the first ID returned is 1, then 2, and so on.
        /// </summary>
        public static int NextModID()
        {
            return ++mModIds;
        }

        #endregion

        /// <summary>
        /// A single counter shared by all Stats instances.
        /// </summary>
        private static int mModIds = 0;

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Stats()
        {
            // Every constructor chains here, so mMods is never null after construction.
            mMods = new List<StatMod>();
        }

        /// <summary>
        /// hp and mp are stored as given and are not checked against the maximums set next.
        /// </summary>
        public Stats(StatMod baseSettings, int hp, int mp)
            : this()
        {
            mHP = hp;
            mMP = mp;
            SetBaseStats(baseSettings);
        }

        #endregion
        #region Utility Methods
        /// <summary>
        /// The copy gets its own mod list holding the same entries, so adding or removing mods on
        /// one object does not change the other's list.
        /// </summary>
        public Stats Clone()
        {
            Stats copy = new Stats();
            copy.mBaseAtk = this.mBaseAtk;
            copy.mBaseCrit = this.mBaseCrit;
            copy.mBaseDef = this.mBaseDef;
            copy.mBaseFireDef = this.mBaseFireDef;
            copy.mBaseFireDmg = this.mBaseFireDmg;
            copy.mBaseFrostDef = this.mBaseFrostDef;
            copy.mBaseFrostDmg = this.mBaseFrostDmg;
            copy.mBaseGhostDmg = this.mBaseGhostDmg;
            copy.mBaseMaxHP = this.mBaseMaxHP;
            copy.mBaseMaxMP = this.mBaseMaxMP;
            copy.mBaseParry = this.mBaseParry;
            copy.mBasePumpkinDmg = this.mBasePumpkinDmg;
            copy.mBaseShadowDef = this.mBaseShadowDef;
            copy.mBaseShadowDmg = this.mBaseShadowDmg;
            copy.mBaseSkeletonDmg = this.mBaseSkeletonDmg;
            copy.mBaseZombieDmg = this.mBaseZombieDmg;
            copy.mHP = this.mHP;
            copy.mMP = this.mMP;

            copy.mMods.AddRange(this.mMods);

            // The copy's mComputedTotal starts as a new StatMod, so it has to be rebuilt from the
            // copied mods.
            copy.ComputeTotals();

            return copy;
        }

        /// <summary>
        /// Adds the offset and then keeps HP within 0..MaxHP; for example, with HP 8 and MaxHP 10,
        /// +5 gives 13 and is capped to 10, while -20 gives -12 and is raised to 0.
        /// </summary>
        public void OffsetHP(int offset)
        {
            mHP += offset;
            if (mHP > MaxHP)
            {
                mHP = MaxHP;
            }
            else if (mHP < 0)
            {
                mHP = 0;
            }
        }


        /// <summary>
        /// Same clamp as OffsetHP, applied to MP within 0..MaxMP.
        /// </summary>
        public void OffsetMP(int offset)
        {
            mMP += offset;
            if (mMP > MaxMP)
            {
                mMP = MaxMP;
            }
            else if (mMP < 0)
            {
                mMP = 0;
            }
        }

        /// <summary>
        /// Copies the data out of a StatsMod into a Stats
        /// </summary>
        /// <param name="mods"></param>
        public void SetBaseStats(StatMod mods)
        {
            // Overwrites every base value but leaves the mods, the computed total and current
            // HP/MP alone; the stat properties reflect the new base at once because they add the
            // total on each read.
            mBaseMaxHP = mods.HPMod;
            mBaseMaxMP = mods.MPMod;
            mBaseAtk = mods.AtkMod;
            mBaseDef = mods.DefMod;
            mBaseParry = mods.ParryMod;
            mBaseCrit = mods.CritMod;
            mBaseFireDmg = mods.FireDmgMod;
            mBaseFrostDmg = mods.FrostDmgMod;
            mBaseShadowDmg = mods.ShadowDmgMod;
            mBaseZombieDmg = mods.ZombieDmgMod;
            mBaseSkeletonDmg = mods.SkeletonDmgMod;
            mBaseGhostDmg = mods.GhostDmgMod;
            mBasePumpkinDmg = mods.PumpkinDmgMod;
            mBaseFireDef = mods.FireDefMod;
            mBaseFrostDef = mods.FrostDefMod;
            mBaseShadowDef = mods.ShadowDefMod;
        }

        /// <summary>
        /// Adds each field of the mod to the base values for good, outside the mod list, so
        /// RemoveMod and ResetMods cannot undo it; for example, base Atk 5 plus AtkMod 2 leaves
        /// base Atk at 7.
        /// </summary>
        public void OffsetBaseStats(StatMod mods)
        {
            mBaseMaxHP += mods.HPMod;
            mBaseMaxMP += mods.MPMod;
            mBaseAtk += mods.AtkMod;
            mBaseDef += mods.DefMod;
            mBaseParry += mods.ParryMod;
            mBaseCrit += mods.CritMod;
            mBaseFireDmg += mods.FireDmgMod;
            mBaseFrostDmg += mods.FrostDmgMod;
            mBaseShadowDmg += mods.ShadowDmgMod;
            mBaseZombieDmg += mods.ZombieDmgMod;
            mBaseSkeletonDmg += mods.SkeletonDmgMod;
            mBaseGhostDmg += mods.GhostDmgMod;
            mBasePumpkinDmg += mods.PumpkinDmgMod;
            mBaseFireDef += mods.FireDefMod;
            mBaseFrostDef += mods.FrostDefMod;
            mBaseShadowDef += mods.ShadowDefMod;
        }
        /// <summary>
        /// Compute total stat values
        /// </summary>
        protected void ComputeTotals()
        {
            // The total is rebuilt from scratch each time instead of being adjusted, so removing a
            // mod needs no subtraction; for example, two mods with AtkMod 2 and 3 add 5 to the new
            // total's AtkMod.
            mComputedTotal = new StatMod();

            for (int index = 0; index < mMods.Count; index++)
            {
                mComputedTotal.HPMod += mMods[index].HPMod;
                mComputedTotal.MPMod += mMods[index].MPMod;
                mComputedTotal.AtkMod += mMods[index].AtkMod;
                mComputedTotal.DefMod += mMods[index].DefMod;
                mComputedTotal.ParryMod += mMods[index].ParryMod;
                mComputedTotal.CritMod += mMods[index].CritMod;
                mComputedTotal.FireDmgMod += mMods[index].FireDmgMod;
                mComputedTotal.FrostDmgMod += mMods[index].FrostDmgMod;
                mComputedTotal.ShadowDmgMod += mMods[index].ShadowDmgMod;
                mComputedTotal.ZombieDmgMod += mMods[index].ZombieDmgMod;
                mComputedTotal.SkeletonDmgMod += mMods[index].SkeletonDmgMod;
                mComputedTotal.GhostDmgMod += mMods[index].GhostDmgMod;
                mComputedTotal.PumpkinDmgMod += mMods[index].PumpkinDmgMod;
                mComputedTotal.FireDefMod += mMods[index].FireDefMod;
                mComputedTotal.FrostDefMod += mMods[index].FrostDefMod;
                mComputedTotal.ShadowDefMod += mMods[index].ShadowDefMod;
            }

        }

        /// <summary>
        /// Adds a mod to the list
        /// </summary>
        /// <param name="mod"></param>
        public void AddMod(StatMod mod)
        {
            // A mod whose ID is already in the list, or that carries EmptyMod's ID, is ignored, so
            // adding the same mod twice counts it only once.
            if (!HasMod(mod.ModID) && mod.ModID != EmptyMod.ModID)
            {
                mMods.Add(mod);
                ComputeTotals();
            }
        }

        /// <summary>
        /// Removes a mod from the list
        /// </summary>
        /// <param name="modId">Id of the mod to remove</param>
        public void RemoveMod(int modId)
        {
            // Removes only the first mod with this ID and recomputes the totals only when one was
            // found.
            for (int i = 0; i < mMods.Count; i++)
            {
                if (mMods[i].ModID == modId)
                {
                    mMods.RemoveAt(i);
                    ComputeTotals();
                    break;
                }
            }
        }
        /// <summary>
        /// Gets the mod of the given ID
        /// </summary>
        /// <param name="modId">Id of the mod</param>
        /// <returns>The stat mod of the given id</returns>
        public StatMod GetMod(int modId)
        {
            // When no mod matches, the caller gets a newly constructed StatMod instead of null.
            StatMod foundMod = new StatMod();
            for (int i = 0; i < mMods.Count; i++)
            {
                if (mMods[i].ModID == modId)
                {
                    foundMod = mMods[i];
                    break;
                }
            }
            return foundMod;
        }
        /// <summary>
        /// Checks if a given mod exists
        /// </summary>
        /// <param name="modId"></param>
        /// <returns></returns>
        public bool HasMod(int modId)
        {
            // Linear scan over the mod list by ID.
            bool hasMod = false;
            for (int i = 0; i < mMods.Count; i++)
            {
                if (mMods[i].ModID == modId)
                {
                    hasMod = true;
                    break;
                }
            }
            return hasMod;
        }

        /// <summary>
        /// Resets the mod list
        /// </summary>
        public void ResetMods()
        {
            // With the list empty, the rebuilt total holds only what a new StatMod starts with, so
            // each stat falls back to its base value.
            mMods.Clear();
            ComputeTotals();
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Hp of the stats object, whenever a store occurs, ensures it is not
        /// above MaxHP
        /// </summary>
        public int HP
        {
            set
            {
                // Only the upper bound is enforced here; unlike OffsetHP, a negative value is
                // stored as given. Lowering MaxHP through mods does not re-clamp a value already
                // stored.
                if (value > MaxHP)
                {
                    mHP = MaxHP;
                }
                else
                {
                    mHP = value;
                }
            }

            get
            {
                return mHP;
            }
        }

        /// <summary>
        /// MP of the Stats object, whenever a store occurs, ensure it is not
        /// above MaxMP
        /// </summary>
        public int MP
        {
            set
            {
                // Same upper-only clamp as HP, checked against MaxMP.
                if (value > MaxMP)
                {
                    mMP = MaxMP;
                }
                else
                {
                    mMP = value;
                }
            }

            get
            {
                return mMP;
            }
        }

        public int MaxHP
        {
            get
            {
                // For example, base max HP 20 with mods of +5 and +3 gives 28.
                return mBaseMaxHP + mComputedTotal.HPMod;
            }
        }

        public int MaxMP
        {
            get
            {
                return mBaseMaxMP + mComputedTotal.MPMod;
            }
        }

        public int Atk
        {
            get
            {
                return mBaseAtk + mComputedTotal.AtkMod;
            }
        }

        public int Def
        {
            get
            {
                return mBaseDef + mComputedTotal.DefMod;
            }
        }

        public int Parry
        {
            get
            {
                return mBaseParry + mComputedTotal.ParryMod;
            }
        }

        public int Crit
        {
            get
            {
                return mBaseCrit + mComputedTotal.CritMod;
            }
        }

        public int FireDmg
        {
            get
            {
                return mBaseFireDmg + mComputedTotal.FireDmgMod;
            }
        }

        public int FrostDmg
        {
            get
            {
                return mBaseFrostDmg + mComputedTotal.FrostDmgMod;
            }
        }

        public int ShadowDmg
        {
            get
            {
                return mBaseShadowDmg + mComputedTotal.ShadowDmgMod;
            }
        }

        public int ZombieDmg
        {
            get
            {
                return mBaseZombieDmg + mComputedTotal.ZombieDmgMod;
            }
        }

        public int SkeletonDmg
        {
            get
            {
                return mBaseSkeletonDmg + mComputedTotal.SkeletonDmgMod;
            }
        }

        public int GhostDmg
        {
            get
            {
                return mBaseGhostDmg + mComputedTotal.GhostDmgMod;
            }
        }

        public int PumpkinDmg
        {
            get
            {
                return mBasePumpkinDmg + mComputedTotal.PumpkinDmgMod;
            }
        }

        public int FireDef
        {
            get
            {
                return mBaseFireDef + mComputedTotal.FireDefMod;
            }
        }

        public int FrostDef
        {
            get
            {
                return mBaseFrostDef + mComputedTotal.FrostDefMod;
            }
        }

        public int ShadowDef
        {
            get
            {
                return mBaseShadowDef + mComputedTotal.ShadowDefMod;
            }
        }

        /// <summary>
        /// The base value without any mod contribution, unlike Atk.
        /// </summary>
        public int BaseAtk
        {
            get { return mBaseAtk; }
        }

        public int BaseDef
        {
            get { return mBaseDef; }
        }

        #endregion

        #region Data Members
        /// <summary>
        /// An empty mod
        /// </summary>
        public static readonly StatMod EmptyMod = new StatMod();

        /// <summary>
        /// List of mods that this stats object has applied to it
        /// </summary>
        protected List<StatMod> mMods = null;

        /// <summary>
        /// Computed total of the mods
        /// </summary>
        protected StatMod mComputedTotal = new StatMod();


        /// <summary>
        /// Certain stats are unique, such as HP and MP, if the object surpasses the cap,
        /// they are changed to the cap's value
        /// </summary>
        protected int
            mHP, //Hit Points
            mMP, //Magic Points
            mBaseMaxHP, //Maximum hit points
            mBaseMaxMP, //Maximum magic points
            mBaseAtk, //Attack value
            mBaseDef, //Defense value
            mBaseParry, //Parry value (for reflexing)
            mBaseCrit,  //Critical -- chance to defeat in 1 blow
            mBaseFireDmg, //Fire Damage
            mBaseFrostDmg, //Frost Damage
            mBaseShadowDmg, //Shadow Damage
            mBaseZombieDmg,
            mBaseSkeletonDmg,
            mBaseGhostDmg,
            mBasePumpkinDmg,
            mBaseFireDef, //Fire Defense
            mBaseFrostDef, //Frost Defense
            mBaseShadowDef; ////Shadow Defense
        #endregion
    }
}
