/*
 * Script command TryToCatchPlayerSpecialMove puts an actor on a CATCHPLAYERSPECIALMOVE task aimed
 * at a player. Execute looks both names up in the entity manager and logs when either is missing
 * or not the expected type; otherwise it calls StartCatchTask. It returns Success either way and
 * always advances the script cursor.
 */
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Manticore.Objects.System.Tasks;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System.Commands
{
    public class FN_TryToCatchPlayerSpecialMove : ICommand
    {
		private readonly string[] mDesc = new string[]
        {
            "TryToCatchPlayerSpecialMove [entity], [playerEntity], [specialMoveAnimName]", 
            "Who will investigate the last sound they heard"
        };

		public FN_TryToCatchPlayerSpecialMove() { }

		public virtual ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
			// Set to this so the command can wait and someone can use task state
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

			string entityName = args[0].StringOrPropertyValue;
			string playersName = args[1].StringOrPropertyValue;
			string specialMoveAnimName = args[2].StringOrPropertyValue;

			// The as casts turn an entity of another type into null, so it is reported the same
			// way as a missing one.
			ActorEntity entity = ManticoreEngine.EntityManager[entityName] as ActorEntity;
			PlayerEntity player = ManticoreEngine.EntityManager[playersName] as PlayerEntity;

			// if the entity and player exist
			if( entity != null && player != null)
			{
				StartCatchTask(entity.Name, entity, player, specialMoveAnimName);
			}
			else
			{
				// Log the issue
				ManticoreEngine.Logger.LogMessage( string.Format("Entity: {0} could not Catch player because there was no entity and/or player.", entityName) );
			}

            return ScriptCommandDispatcher.Result.Success;
        }

		private void StartCatchTask(string entityName, ActorEntity entity, PlayerEntity player, string specialMoveName)
		{
			// Make sure the entity is in the catch task.
			if ( entity.Script_IsExecutingTask == false || entity.GetCurrentTask.TaskName != "CATCHPLAYERSPECIALMOVE")
			{
				// Capture speed is set before MaxMoveVelocityX is read, so the task gets that
				// speed plus 3.
				entity.GoToCaptureSpeed();
				object[] taskParameters = { entity, entity.Position, player, entity.Movement.MaxMoveVelocityX + 3, entity.DSM.CurrentState, specialMoveName };
				entity.Script_ExecuteTask("CATCHPLAYERSPECIALMOVE", taskParameters);
			
			}
		}

		public bool IsValidSyntax(Manticore.Objects.System.Variable[] args)
		{
			// Requires exactly three arguments; only the first two are checked for string or
			// property content.
			if(args.Length != 3)
			{
				return false;
			}

			if( args[ 0 ].ContainsStringOrProperty == false )
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Entity' was not valid" );
				return false;
			}
			if( args[ 1 ].ContainsStringOrProperty == false )
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'playerEntity' was not valid" );
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "TryToCatchPlayerSpecialMove"; }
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
