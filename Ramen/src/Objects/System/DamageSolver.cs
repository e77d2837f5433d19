/*
 * Static combat math. It rolls critical hits from the gap between two Crit stats and computes
 * damage. Each positive element is adjusted by half the matching defense, physical damage is added
 * unchanged, half the receiver's Def is subtracted and the result is clamped at zero. All rolls
 * share one Random seeded from the tick count.
 */
using System;
using Manticore;
using Ramen.Objects;

namespace Ramen.Objects.System
{
    public class DamageSolver
    {
        private const int CritThreshold = 95;
        
        static private Random mDice;

        static DamageSolver()
        {
            mDice = new Random(Environment.TickCount);
        }

        /// <summary>
        /// Computes if the receiver existed a Crit hit event from the attacker.
        /// The receiver's Crit stat is the base and the initiators is the willpower.
        /// The higher the willpower and the lower the enemies resistance is the highest
        /// chance a crit event will occur.
        /// </summary>
        static public bool ResolveCritEvent(Stats receiver, Stats attacker)
        {
            // A crit can happen only when the attacker's Crit is strictly higher, so equal stats
            // never crit. Example: attacker 40 and receiver 20 give diff 10. A roll of 85 to 100
            // then reaches 95, which is 16 of the 101 values.
            if (attacker != null && receiver.Crit < attacker.Crit)
            {
                int diff = (attacker.Crit - receiver.Crit) / 2;
                int v = mDice.Next(101) + diff;
                if (v >= DamageSolver.CritThreshold)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Elements with zero or negative damage contribute nothing. Physical damage is added
        /// without any defense applied.
        /// </summary>
        static public int ResolveDamageElementDefenseOnly(Stats receiver, DamageInfo attacker)
        {
            int fireDmg = 0;
            int frostDmg = 0;
            int shadowDmg = 0;

            if (attacker.FireDmg > 0)
            { 
                fireDmg = ComputeBonusDamage(attacker.FireDmg, receiver.FireDef);
            }
            if (attacker.FrostDmg > 0)
            { 
                frostDmg = ComputeBonusDamage(attacker.FrostDmg, receiver.FrostDef);
            }
            if (attacker.ShadowDmg > 0)
            { 
                shadowDmg = ComputeBonusDamage(attacker.ShadowDmg, receiver.ShadowDef);
            }

            return ClampToZero(attacker.PhysicalDmg + fireDmg +
                frostDmg + shadowDmg);
        }

        /// <summary>
        /// Negative defense adds half its size and positive defense subtracts half, with integer
        /// division. Example: 10 fire against FireDef 7 gives 7; against -5 it gives 12.
        /// </summary>
        static private int ComputeBonusDamage(int attackingDamage, int receivingDefense)
        {
            int d = attackingDamage;

            if (receivingDefense < 0)
            {
                d += (-receivingDefense / 2);
            }
            else if (receivingDefense > 0)
            {
                d -= (receivingDefense / 2);
            }

            return ClampToZero(d);
        }

        static private int ClampToZero(int value)
        {
            return value < 0 ? 0 : value;
        }

        /// <summary>
        /// Example: 20 physical plus 10 fire against FireDef 7 gives 27. A Def of 10 then removes
        /// 5, leaving 22.
        /// </summary>
        static public int ResolveDamage(Stats receiver, DamageInfo attacker)
        {
            int totalDmg = ResolveDamageElementDefenseOnly(receiver, attacker);
            totalDmg -= receiver.Def / 2;
            totalDmg = ClampToZero(totalDmg);
            return totalDmg;
        }

        /// <summary>
        /// The subtype bonus is added after Def has been applied and clamped, so a hit fully
        /// absorbed by Def can still deal the bonus. Only the check matching receiverType can
        /// apply.
        /// </summary>
        static public int ResolveDamageWithSubType(Stats receiver, DamageInfo attacker,
            ActorEntity.SubType receiverType)
        {
            int totalDmg = ResolveDamageElementDefenseOnly(receiver, attacker);
            totalDmg -= receiver.Def / 2;
            if (totalDmg < 0) totalDmg = 0;

            // Handle any subtype bonuses
            if (receiverType == ActorEntity.SubType.Zombie && attacker.ZombieDmg != 0)
                totalDmg += attacker.ZombieDmg;
            if (receiverType == ActorEntity.SubType.Skeleton && attacker.SkeletonDmg != 0)
                totalDmg += attacker.SkeletonDmg;
            if (receiverType == ActorEntity.SubType.Ghost && attacker.GhostDmg != 0)
                totalDmg += attacker.GhostDmg;
            if (receiverType == ActorEntity.SubType.Pumpkin && attacker.PumpkinDmg != 0)
                totalDmg += attacker.PumpkinDmg;

            totalDmg = ClampToZero(totalDmg);

            return totalDmg;
        }
    }


}
