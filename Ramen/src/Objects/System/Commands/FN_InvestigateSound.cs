using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Objects.System.Tasks;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// Script command that sends a guard to the spot of the last sound it heard and has it look
    /// around there.
    /// </summary>
    public class FN_InvestigateSound : ICommand
    {
		private readonly string[] mDesc = new string[]
        {
            "InvestigateSound [entity]", 
            "Who will investigate the last sound they heard"
        };

		public FN_InvestigateSound() { }

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
			// Set to this so the command can wait and someone can use task state
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

			string entityName = args[0].StringOrPropertyValue;
			ActorEntity entity = ManticoreEngine.EntityManager[entityName] as ActorEntity;

			// if the entity exists
			if( entity != null && entity.LastHeardSound != null)
			{
				UpdateOrCreateMoveToPointTask(entityName, entity);
				// Kept always active so the guard keeps moving toward the sound even outside the
				// active area.
				ManticoreEngine.GOM.AddToAlwaysActiveList(entity);
			}
			else
			{
				// Log the issue
				ManticoreEngine.Logger.LogMessage( string.Format("Entity: {0} could not investigate sound because there was none" , entityName) );
			}

            return ScriptCommandDispatcher.Result.Success;
        }

		private void UpdateOrCreateMoveToPointTask(string entityName, ActorEntity entity)
		{
			// First, if the entity has no task's then this node has less chance of crashing because we dont need to check for excess objects....
			if( entity.Script_IsExecutingTask == false || entity.GetCurrentTask.TaskName != "MOVETOPOINT" )
			{
				entity.GoToWalkingSpeed();
				// The fifth value names the state entered on arrival; the reroute parameters below
				// omit it and set EndStateName directly.
				object[] taskParameters = { entity, entity.Position, entity.LastHeardSound.Epicenter, entity.Movement.MaxMoveVelocityX + 3, "LOOKAROUND" };
				entity.Script_ExecuteTask("MOVETOPOINT", taskParameters);
				return;
			}

			// If we are executing a task and it is indeed the move to point....
			entity.GoToWalkingSpeed();
			object[] taskParameters2 = { entity, entity.Position, entity.LastHeardSound.Epicenter, entity.Movement.MaxMoveVelocityX + 3 };
			// A task may carry the MOVETOPOINT name without being a TASK_MoveToPoint, so the cast
			// is checked before use.
			TASK_MoveToPoint move = entity.GetCurrentTask as TASK_MoveToPoint;
			if( move != null )
			{
				if( move.EndStateName != "LOOKAROUND" )
				{
					move.EndStateName = "LOOKAROUND";
				}
				move.QueueChangeRoute( taskParameters2, false );
			}
			else
			{
				ManticoreEngine.Logger.LogMessage( string.Format("Entity: {0} could not investigate sound because a task named moved to Point exist but is notactually a movetopoint task." , entityName) );
			}
		}

		public bool IsValidSyntax(Manticore.Objects.System.Variable[] args)
		{
			if(args.Length != 1)
			{
				return false;
			}

			if( args[ 0 ].ContainsStringOrProperty == false )
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Entity' was not valid" );
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "InvestigateSound"; }
		}

		public string[] ParameterDescriptions
		{
			get { return mDesc; }
		}

		public ScriptCommandDispatcher.CmdType CommandType
		{
			get { return ScriptCommandDispatcher.CmdType.Function; }
		}
	}
}
