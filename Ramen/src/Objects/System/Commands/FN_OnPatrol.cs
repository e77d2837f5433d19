/*
 * Script function that sends a named actor back onto its patrol route, starting at the patrol
 * point nearest to where it now stands. Execute finds that point's index and switches the actor to
 * walking speed. It then hands a PATROLPOINTS task the actor, a speed, the start index and a new
 * array of the path's points.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Objects.System.Commands;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// Entity is going back to patrolling.
    /// </summary>
    public class FN_OnPatrol : ICommand
    {

        private readonly string[] mDesc =
            {
                "OnPatrol [entity]",
                "Who is going back to patrolling."
            };

        #region ICommand Members

        /// <summary>
        /// This method is called when the command is attempted to be executed.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {

            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string entityName = args[0].StringOrPropertyValue;

            var entity = ManticoreEngine.EntityManager[entityName] as ActorEntity;

            if (entity != null)
            {
                var patrolPoints = entity.PatrolPath;

                // Compute distance to the closest patrol point
                float distance = float.MaxValue;
                // Stays -1 when the path is empty, and that -1 is then passed to the task as the
                // start index.
                int i = -1;
                for (int j = 0; j < patrolPoints.Count; j++)
                {
                    float distance2 = Vector2.Distance(patrolPoints[j], entity.Position);
                    // Using >= means a later point wins a tie. With points at (0,0) and (10,0) and
                    // the actor at (5,0), both are 5 away, so index 1 is chosen.
                    if (distance >= distance2)
                    {
                        distance = distance2;
                        i = j;

                    }
                }
                entity.GoToWalkingSpeed();
                // The speed is read after GoToWalkingSpeed and is MaxMoveVelocityX plus 3, so 2.0
                // becomes 5.0.
                object[] parms = { entity, entity.Movement.MaxMoveVelocityX + 3.0f, i, patrolPoints.ToArray() };
                entity.Script_ExecuteTask("PATROLPOINTS", parms);
            }
            else
            {
                ManticoreEngine.Logger.LogMessage(String.Format("Entity: {0} could not Catch player because there was no entity and/or player.", entityName));
            }

            // Success is returned even when no actor is found, so a missing name is only logged.
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 1)
            {
                return false;
            }

            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity' was not valid");
                return false;
            }


            return true;
        }

        public string CommandName
        {
            get { return "OnPatrol"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion
    }
}
