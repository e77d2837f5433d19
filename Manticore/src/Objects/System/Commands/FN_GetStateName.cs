/*
 * Script command that writes an entity's current state machine state name into a script variable.
 * It resolves the entity name, which may be a literal or a property, and reads the DSM's
 * CurrentState. It then stores that name in the runspace under the name given as the second
 * argument.
 */
using Manticore;

namespace Manticore.Objects.System.Commands
{
	public class FN_GetStateName : ICommand
	{
		private readonly string[] mDesc = { "GetStateName [entity name], [out var]",
												"The name of the entity to query", 
												"The name of the local variable to write the state name to" };

		public ScriptCommandDispatcher.Result Execute( ScriptProcessor hostProcessor, Variable[] args )
		{
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

			string entityName	= args[0].StringOrPropertyValue;
			// RawStringValue is read so that the argument is used as the name of the variable to
			// write.
			string outVar		= args[1].RawStringValue;

			// Default the output variable
			hostProcessor.Runspace.SetVariable( outVar, "null" );
			// By this point the variable holds "null", so an empty state name, a missing DSM or a
			// missing entity all leave that value in place.
			if ( ManticoreEngine.EntityManager[entityName] != null )
			{
				BaseEntity entity = ManticoreEngine.EntityManager[entityName];
				if ( entity.DSM != null )
				{
					string stateName = entity.DSM.CurrentState;
					if ( string.IsNullOrEmpty( stateName ) )
						return ScriptCommandDispatcher.Result.Success;

					// Write it out the the variable name
					hostProcessor.Runspace.SetVariable( outVar, stateName );
					return ScriptCommandDispatcher.Result.Success;
				}
				// A missing DSM returns Incomplete, while a missing entity only logs and then
				// falls through to Success.
				ManticoreEngine.Logger.LogScript( CommandName, ScriptCommandDispatcher.Result.Incomplete.ToString(), "Cannot find DSM in entity: " + entityName );
				return ScriptCommandDispatcher.Result.Incomplete;
			}
			else
				ManticoreEngine.Logger.LogScript( CommandName, ScriptCommandDispatcher.Result.Incomplete.ToString(), "Cannot find entity: " + entityName );

			return ScriptCommandDispatcher.Result.Success;
		}

		/// <summary>
		/// Requires exactly two arguments, both strings or properties; any bad argument is logged
		/// before returning false.
		/// </summary>
		public bool IsValidSyntax( Variable[] args )
		{
			// We should have 2 arguments, the entity name and the output variable
			if ( args.Length != 2 )
				return false;

			if ( !args[0].ContainsStringOrProperty )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Entity Name' was not valid" );
				return false;
			}

			// Need the output variable name as well
			if ( !args[1].ContainsStringOrProperty )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Out Var' was not valid" );
				return false;
			}
			return true;
		}

		public string CommandName
		{
			get { return "GetStateName"; }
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
