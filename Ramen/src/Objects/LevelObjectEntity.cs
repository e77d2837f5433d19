/*
 * A level entity that reads its stats, activation script and up to four item drops from its
 * property set, routes hits into damage, and may spawn one item when disposed. Initialize builds
 * the physics objects and a fresh Stats before calling ApplyPropertySettings, which writes into
 * mStats. While the entity is not marked for deletion, Update runs the death check, counts both
 * cooldowns down toward zero and advances the optional state machine. ApplyAttackResponse and
 * Script_OnActivate each act only while their cooldown is zero.
 */
using System;
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Level;
using Manticore.Physics;
using Manticore.Objects;
using Manticore.Objects.System;

namespace Ramen.Objects
{
  public class LevelObjectEntity : GameObject
  {
    /// <summary>
    /// Milliseconds; Script_OnActivate sets its cooldown to this value and Update counts it back
    /// down.
    /// </summary>
    private const int DefaultActivationCooldown = 1000;

    /// <summary>
    /// Each Drop key names an entity template to look up in ETL, and the matching Chance key is the
    /// threshold compared against a roll from 0 to 100.
    /// </summary>
    public const string PN_Item1Drop   = "Item1Drop";
    public const string PN_Item1Chance = "Item1Chance";
    public const string PN_Item2Drop   = "Item2Drop";
    public const string PN_Item2Chance = "Item2Chance";
    public const string PN_Item3Drop   = "Item3Drop";
    public const string PN_Item3Chance = "Item3Chance";
    public const string PN_Item4Drop   = "Item4Drop";
    public const string PN_Item4Chance = "Item4Chance";

    static LevelObjectEntity()
    {
      // One Random shared by every instance, seeded from the tick count, so all drop rolls draw
      // from a single sequence.
      mItemDice = new Random(Environment.TickCount);
    }

    protected string            mOnActivateScript;
    protected int               mOnActivateCooldown;
    protected bool              mAlreadyDying;

    protected string            mItem1DropName;
    protected int               mItem1Chance;
    protected string            mItem2DropName;
    protected int               mItem2Chance;
    protected string            mItem3DropName;
    protected int               mItem3Chance;
    protected string            mItem4DropName;
    protected int               mItem4Chance;
    
    private static Random       mItemDice;


    public LevelObjectEntity(string name) : base(name)
    {
    }

    public override void Dispose()
    {
      // The drop is rolled before base disposal, reading this entity's EntityId and mPosition for
      // the spawned item.
      ProcessItemDrop();
      base.Dispose();
    }

    public override void Initialize(EntityStubXML xmlData)
    {
      // Order matters: the physics objects and stats must exist before ApplyPropertySettings runs
      // at the end.
      base.Initialize(xmlData);
      mMovePhysics = new MovementPhysics(this);
      mCollidePhysics = new CollisionPhysics(this);

      // The default animation plays only when the sprite defines one.
      if (mSprite.DefaultAnimation != null)
        mSprite.PlayAnimation(mSprite.DefaultAnimationName);

      mHitCooldownTimer = 0;
      mAlreadyDying = false;
      mOnActivateScript = null;
      mOnActivateCooldown = 0;

      mStats = new Objects.System.Stats();
      ApplyPropertySettings();
    }

    /// <summary>
    /// Absent stat properties fall back to 1 for HP, MP, ATK, DEF, PARRY and CRIT, and to 0 for the
    /// elemental and monster damage and defense modifiers.
    /// </summary>
    public override void ApplyPropertySettings()
    {
      base.ApplyPropertySettings();

      if (mProperties.ContainsProperty("OnActivate"))
        mOnActivateScript = mProperties["OnActivate"].Content;

      Ramen.Objects.System.StatMod newStats = new Ramen.Objects.System.StatMod();
      if (mProperties.ContainsProperty("HP"))
        newStats.HPMod = mProperties["HP"].Number;
      else
        newStats.HPMod = 1;

      if (mProperties.ContainsProperty("MP"))
        newStats.MPMod = mProperties["MP"].Number;
      else
        newStats.MPMod = 1;
      if (mProperties.ContainsProperty("ATK"))
        newStats.AtkMod = mProperties["ATK"].Number;
      else
        newStats.AtkMod = 1;
      if (mProperties.ContainsProperty("DEF"))
        newStats.DefMod = mProperties["DEF"].Number;
      else
        newStats.DefMod = 1;
      if (mProperties.ContainsProperty("PARRY"))
        newStats.ParryMod = mProperties["PARRY"].Number;
      else
        newStats.ParryMod = 1;
      if (mProperties.ContainsProperty("CRIT"))
        newStats.CritMod = mProperties["CRIT"].Number;
      else
        newStats.CritMod = 1;

      if (mProperties.ContainsProperty("FIREDMG"))
        newStats.FireDmgMod = mProperties["FIREDMG"].Number;
      else
        newStats.FireDmgMod = 0;
      if (mProperties.ContainsProperty("FROSTDMG"))
        newStats.FrostDmgMod = mProperties["FROSTDMG"].Number;
      else
        newStats.FrostDmgMod = 0;
      if (mProperties.ContainsProperty("SHADOWDMG"))
        newStats.ShadowDmgMod = mProperties["SHADOWDMG"].Number;
      else
        newStats.ShadowDmgMod = 0;
      if (mProperties.ContainsProperty("ZOMBIEDMG"))
        newStats.ZombieDmgMod = mProperties["ZOMBIEDMG"].Number;
      else
        newStats.ZombieDmgMod = 0;
      if (mProperties.ContainsProperty("SKELETONDMG"))
        newStats.SkeletonDmgMod = mProperties["SKELETONDMG"].Number;
      else
        newStats.SkeletonDmgMod = 0;
      if (mProperties.ContainsProperty("GHOSTDMG"))
        newStats.GhostDmgMod = mProperties["GHOSTDMG"].Number;
      else
        newStats.GhostDmgMod = 0;
      if (mProperties.ContainsProperty("PUMPKINDMG"))
        newStats.PumpkinDmgMod = mProperties["PUMPKINDMG"].Number;
      else
        newStats.PumpkinDmgMod = 0;

      if (mProperties.ContainsProperty("FIREDEF"))
        newStats.FireDefMod = mProperties["FIREDEF"].Number;
      else
        newStats.FireDefMod = 0;
      if (mProperties.ContainsProperty("FROSTDEF"))
        newStats.FrostDefMod = mProperties["FROSTDEF"].Number;
      else
        newStats.FrostDefMod = 0;
      if (mProperties.ContainsProperty("SHADOWDEF"))
        newStats.ShadowDefMod = mProperties["SHADOWDEF"].Number;
      else
        newStats.ShadowDefMod = 0;

      mStats.SetBaseStats(newStats);
      // Current HP and MP are reset to the base values, so each call refills them.
      mStats.HP = newStats.HPMod;
      mStats.MP = newStats.MPMod;

      // A slot is configured only if its Drop key exists; without a Chance key the defaults are 4,
      // 3, 2 and 1 for slots one to four.
      if (mProperties.ContainsProperty(PN_Item1Drop))
      {
        mItem1DropName = mProperties[PN_Item1Drop].Content;
        if (mProperties.ContainsProperty(PN_Item1Chance))
          mItem1Chance = mProperties[PN_Item1Chance].Number;
        else
          mItem1Chance = 4;
      }

      if (mProperties.ContainsProperty(PN_Item2Drop))
      {
        mItem2DropName = mProperties[PN_Item2Drop].Content;
        if (mProperties.ContainsProperty(PN_Item2Chance))
          mItem2Chance = mProperties[PN_Item2Chance].Number;
        else
          mItem2Chance = 3;
      }

      if (mProperties.ContainsProperty(PN_Item3Drop))
      {
        mItem3DropName = mProperties[PN_Item3Drop].Content;
        if (mProperties.ContainsProperty(PN_Item3Chance))
          mItem3Chance = mProperties[PN_Item3Chance].Number;
        else
          mItem3Chance = 2;
      }

      if (mProperties.ContainsProperty(PN_Item4Drop))
      {
        mItem4DropName = mProperties[PN_Item4Drop].Content;
        if (mProperties.ContainsProperty(PN_Item4Chance))
          mItem4Chance = mProperties[PN_Item4Chance].Number;
        else
          mItem4Chance = 1;
      }
    }

    public override void UpdateProperties()
    {
      base.UpdateProperties();
      // Current HP is written back only when an HP property already exists, so the property set
      // reflects damage taken.
      if (mProperties.ContainsProperty("HP"))
        mProperties["HP"].Number = mStats.HP;
    }

    public virtual void InitializeDSM(EntityStubXML xmlData)
    {
      if (xmlData.DST != null)
      {
        // Changing to CurrentState re-enters the machine's starting state; without a DST the
        // machine stays null, which turns off death handling, GETHIT and state changes.
        mStateMachine = new DynamicStateMachine(Handle, xmlData.DST);
        mStateMachine.ChangeState(mStateMachine.CurrentState);
      }
      else
      {
        mStateMachine = null;
      }
    }

    protected void ProcessItemDrop()
    {
      bool drop1 = false;
      bool drop2 = false;
      bool drop3 = false;
      bool drop4 = false;

      if (!string.IsNullOrEmpty(mItem1DropName))
      {
        // Next(101) returns 0 to 100 inclusive, so with the default chance of 4 the rolls 0 to 4
        // succeed, five outcomes of 101; a chance of 0 still succeeds on a roll of 0.
        int diceRoll = mItemDice.Next(101);
        if (diceRoll <= mItem1Chance)
          drop1 = true;
      }

      if (!string.IsNullOrEmpty(mItem2DropName))
      {
        int diceRoll = mItemDice.Next(101);
        if (diceRoll <= mItem2Chance)
          drop2 = true;
      }

      if (!string.IsNullOrEmpty(mItem3DropName))
      {
        int diceRoll = mItemDice.Next(101);
        if (diceRoll <= mItem3Chance)
          drop3 = true;
      }

      if (!string.IsNullOrEmpty(mItem4DropName))
      {
        int diceRoll = mItemDice.Next(101);
        if (diceRoll <= mItem4Chance)
          drop4 = true;
      }

      // At most one item is spawned: the highest-numbered successful slot wins, so if slots 1 and
      // 3 both succeed only slot 3's item appears.
      if (drop1 || drop2 || drop3 || drop4)
      {
        EntityStubXML newDrop = null;
        if (drop4)
          newDrop = ManticoreEngine.ETL.Find(mItem4DropName).Clone();
        else if (drop3)
          newDrop = ManticoreEngine.ETL.Find(mItem3DropName).Clone();
        else if (drop2)
          newDrop = ManticoreEngine.ETL.Find(mItem2DropName).Clone();
        else if (drop1)
          newDrop = ManticoreEngine.ETL.Find(mItem1DropName).Clone();
        
        // The clone is named from this entity's id and placed at its position before it is handed
        // to the GOM.
        newDrop.Name = "!ItemDrop" + EntityId;
        newDrop.Position = mPosition;
        ManticoreEngine.GOM.AddEntity(newDrop);
      }
    }

    protected virtual void HandleBasicChecks()
    {
      // Script_Kill fires once: mAlreadyDying blocks later frames, and nothing happens without a
      // state machine even at zero HP.
      if (mStats.HP <= 0 && !mAlreadyDying && mStateMachine != null)
      {
        Script_Kill();
        mAlreadyDying = true;
      }
    }

    public override void Update(GameTime gameTime)
    {
      if (!mMarkedForDeletion)
      {
        HandleBasicChecks();
        if (mHitCooldownTimer > 0)
        {
          // ElapsedGameTime.Milliseconds is the millisecond component of the frame's TimeSpan; a
          // 16 ms frame takes a 1000 cooldown to 984, and overshoot is clamped to 0.
          mHitCooldownTimer -= gameTime.ElapsedGameTime.Milliseconds;
          if (mHitCooldownTimer < 0)
            mHitCooldownTimer = 0;
        }
        if (mOnActivateCooldown > 0)
        {
          mOnActivateCooldown -= gameTime.ElapsedGameTime.Milliseconds;
          if (mOnActivateCooldown < 0)
            mOnActivateCooldown = 0;
        }
        if (mStateMachine != null)
          mStateMachine.Update(gameTime);
      }
      // The base update runs even for entities marked for deletion.
      base.Update(gameTime);
    }

    protected override void ApplyAttackResponse(CollisionDataEx data)
    {
      // Hits landing while the timer is nonzero are dropped entirely; the timer is rearmed before
      // the damage is applied.
      if (mHitCooldownTimer == 0)
      {
        mHitCooldownTimer = DefaultHitCooldown;
        base.ApplyAttackResponse(data);
        ApplyDamage(data.AttackDmgInfo, data.SourceEntity as GameObject);
        if (!mAlreadyDying && mStateMachine != null)
        {
          // GETHIT is entered only if the state machine defines that state and the entity is not
          // already dying.
          if (mStateMachine.HasState("GETHIT"))
            mStateMachine.ChangeState("GETHIT");
        }
      }
    }

    protected virtual void ApplyDamage(DamageInfo dmgInfo, GameObject src)
    {
      Ramen.Objects.System.Stats srcStats = null;
      // With no source GameObject, a default Stats stands in as the attacker for the crit check.
      if (src != null)
        srcStats = src.EntityStats;
      else
        srcStats = new Ramen.Objects.System.Stats();

      bool crit = Ramen.Objects.System.DamageSolver.ResolveCritEvent(mStats, srcStats);
      int damageReceived = Ramen.Objects.System.DamageSolver.ResolveDamage(mStats, dmgInfo);
      string damageMessage = string.Empty;
      if (crit)
      {
        // A crit doubles the resolved damage and marks the text, so 7 becomes 14 shown as "14!".
        damageReceived *= 2;
        damageMessage = damageReceived.ToString() + "!";
      }
      else
      {
        damageMessage = damageReceived.ToString();
      }

      // HP may go to zero or below here; the kill is triggered by HandleBasicChecks on the next
      // Update.
      mStats.OffsetHP(-damageReceived);

      if (mShowDamageText)
      {
        TextObject critText = TextFactory.Instance().CreateFloaterText(damageMessage, Position, Color.Red);
        Globals.HUDManager.AddText(critText, HUDManager.TextChannel.World);
      }
    }

    public override void Script_ChangeState(string state)
    {
      if (mStateMachine != null)
      {
        // The comparison ignores case under the current culture, so asking for the state already
        // active does not restart it.
        if (!mStateMachine.CurrentState.Equals(state, StringComparison.CurrentCultureIgnoreCase))
          mStateMachine.ChangeState(state);
      }
    }

    public override void Script_OnActivate()
    {
      // The script runs only when the cooldown has reached zero, which depends on Update counting
      // it down.
      if (mOnActivateCooldown == 0)
      {
        // This is needed to stop rapid activation.  Some objects will be activated by multiple collisions at the same
        // time.  By applying this cool down, we ensure it will be activated only once.
        mOnActivateCooldown = DefaultActivationCooldown;

        ManticoreEngine.GlobalScriptProcessor.LoadScript(mOnActivateScript, false, this, null);
      }
    }
  }
}
