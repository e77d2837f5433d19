/*
 * Implements the GoToPatrol script command: it finds an actor entity by name, picks the point on
 * its patrol path nearest its current position, and sends it walking there with ONPATROL as the
 * end state. Execute either starts a new MOVETOPOINT task or, when one is already running,
 * reroutes that task, then takes the entity off the GOM always-active list. IsValidSyntax accepts
 * exactly one string-or-property argument. Execute always tells the script processor to advance
 * and always reports Success.
 */
using System;
using System.Collections.Generic;
using Manticore.Objects.System;
using Manticore.Objects.System.Tasks;
using static Manticore.Graphics.DisplayList;
using Microsoft.Xna.Framework;
using Manticore;
using Ramen.Objects.System.UI;

namespace Ramen.Objects.System.Commands
{
    public class FN_GoToPatrol : ICommand
    {
        /// <summary>
        /// Usage line first, then one line describing the single argument; ParameterDescriptions
        /// returns this same array.
        /// </summary>
        private readonly string[] mDesc = new string[] { "GoToPatrol [entity]", "Who is going back to patrolling." };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The cursor action is set before any branch, so the script moves on whether or not
            // the entity is found.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string EntityName = args[0].StringOrPropertyValue;

            // The as cast gives null when the entity found is not an ActorEntity, and that null
            // goes to the logging branch.
            ActorEntity entity = ManticoreEngine.EntityManager[EntityName] as ActorEntity;

            if (entity != null)
            {
                List<Vector2> PatrolPoints = entity.PatrolPath;
                // Starting at Single.MaxValue makes the first point always win. With the entity at
                // (0,0) and points (10,0), (3,4), (0,5), the distances are 10, 5, 5; because the
                // test is >=, ties go to the later point, so (0,5) is chosen. With an empty path
                // ClosestPoint stays Vector2.Zero.
                float PatrolPointDist = Single.MaxValue;
                Vector2 ClosestPoint = Vector2.Zero;
                for (int i = 0; i < PatrolPoints.Count; i++)
                {
                    float Distance = Vector2.Distance(PatrolPoints[i], entity.Position);
                    if (PatrolPointDist >= Distance)
                    {
                        PatrolPointDist = Distance;
                        ClosestPoint = PatrolPoints[i];
                    }
                }
                // The name is passed on only for the log message in the helper.
                UpdateOrCreateMoveToPointTask(entity.Name, entity, ClosestPoint);
                // The entity leaves the always-active list only after its move has been issued.
                ManticoreEngine.GOM.RemoveFromAlwaysActiveList(entity);
            }
            else
            {
                ManticoreEngine.Logger.LogMessage("Entity: " + EntityName + " could not Catch player because there was no entity and/or player.");
            }
            return ScriptCommandDispatcher.Result.Success;
        }

        // update or create new MoveToPoint Task
        private void UpdateOrCreateMoveToPointTask(string entityName, ActorEntity entity, Vector2 posToGoTo)
        {
            // stop thinking
            entity.Emote(Emotion.EmotionType.None);

            // A new task is started when nothing runs or the running task has another name; the ||
            // short-circuits, so GetCurrentTask is read only while a task is executing.
            if (!entity.Script_IsExecutingTask || entity.GetCurrentTask.TaskName != "MOVETOPOINT") // we are not even executing MOVETOPOINT task
            {
                entity.GoToWalkingSpeed();

                // Parameter order: entity, start position, destination, speed (the entity's
                // maximum horizontal velocity plus 3), and the state name to enter on arrival.
                object[] parameters = new object[] { entity, entity.Position, posToGoTo, entity.Movement.MaxMoveVelocityX + 3.0f, "ONPATROL" };
                entity.Script_ExecuteTask("MOVETOPOINT", parameters);
            }
            else // we are already executing a MoveToPointTask so we can just re-route the movement on it
            {
                entity.GoToWalkingSpeed();
                // The reroute parameters carry no end state; it is set directly on the task after
                // the route change is queued.
                object[] parameters = new object[] { entity, entity.Position, posToGoTo, entity.Movement.MaxMoveVelocityX + 3.0f };
                // The as cast is null when a task named MOVETOPOINT is not a TASK_MoveToPoint;
                // that case is only logged.
                TASK_MoveToPoint MoveToPointTask = entity.GetCurrentTask as TASK_MoveToPoint;
                if (MoveToPointTask != null)
                {
                    MoveToPointTask.QueueChangeRoute(parameters, false);
                    MoveToPointTask.EndStateName = "ONPATROL";
                }
                else
                {
                    ManticoreEngine.Logger.LogMessage(String.Format("Entity: {0} could not investigate sound because a task named moved to Point exist but is not" +
                        "actually a movetopoint task.", entityName));
                }

            }
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count is rejected without a log message; only a bad argument type
            // is logged.
            if (args.Length != 1)
                return false;

            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Entity' was not valid");
                return false;
            }

            return true;
        }

        #region Properties

        public string CommandName
        {
            get { return "GoToPatrol"; }
        }


        public string[] ParameterDescriptions
        {
            get
            {
                return mDesc;
            }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
        #endregion
    }
}
