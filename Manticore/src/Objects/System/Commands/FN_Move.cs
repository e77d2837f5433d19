/*
 * Script command that applies a script-driven move to a named entity, passing the X and Y values
 * as a vector to Script_Move. The name and both components may be literals or properties, and they
 * are resolved when the command executes.
 */
using Manticore;
using Manticore.Physics;
using Microsoft.Xna.Framework;

namespace Manticore.Objects.System.Commands
{
	public class FN_Move : ICommand
	{
		// Moves an entity by the given acceleration
		private readonly string[] mDesc = { "Move [target entity], [x component], [y component]", 
												"The name of entity to move", 
												"The X acceleration",
												"The Y acceleration" };

		public ScriptCommandDispatcher.Result Execute( ScriptProcessor hostProcessor, Variable[] args )
		{
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
			string entityName		= args[0].StringOrPropertyValue;
			// Integer components become float vector parts; for example, 3 and -2 give (3, -2).
			int    xAcceleration	= args[1].IntegerOrPropertyValue;
			int    yAcceleration	= args[2].IntegerOrPropertyValue;

			BaseEntity entity = ManticoreEngine.EntityManager[entityName];
			// An unknown name is logged and returns Incomplete; the cursor still advances because
			// it was set first.
			if ( entity != null )
			{
				entity.Script_Move( new Vector2( xAcceleration, yAcceleration ) );
				return ScriptCommandDispatcher.Result.Success;
			}

			ManticoreEngine.Logger.LogScript( CommandName, "INCOMPLETE", string.Format( "{0} was not found in the level", entityName ) );
			return ScriptCommandDispatcher.Result.Incomplete;
		}

		/// <summary>
		/// Exactly three arguments are required: a string or property name, then two integer or
		/// property components. Each bad argument is logged before failing.
		/// </summary>
		public bool IsValidSyntax( Variable[] args )
		{
			// We should have the entity name and both components, reject any other count
			if ( args.Length != 3 )
				return false;

			if ( !args[0].ContainsStringOrProperty )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Entity Name' was not valid" );
				return false;
			}

			if ( !args[1].ContainsIntegerOrProperty )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'X Component' was not valid" );
				return false;
			}

			if ( !args[2].ContainsIntegerOrProperty )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Y Component' was not valid" );
				return false;
			}


			return true;
		}

		public string CommandName
		{
			get { return "Move"; }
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
