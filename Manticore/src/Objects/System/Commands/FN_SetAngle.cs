/*
 * Script command that sets a named entity's rotation, in degrees, from an integer argument.
 */
using Microsoft.Xna.Framework;
using Manticore.Physics;

namespace Manticore.Objects.System.Commands
{
	public class FN_SetAngle : ICommand
	{
		private string[] mDesc = { "SetAngle [entity name], [angle]", "Name of the entity", "Angle in degrees" };

		public ScriptCommandDispatcher.Result Execute( ScriptProcessor hostProcessor, Variable[] args )
		{
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
			BaseEntity entity	= ManticoreEngine.EntityManager[args[0].StringValue];
			// The angle is passed through as given, so values such as 450 or -90 reach
			// RotationDegrees with no wrapping here.
			int degrees = args[1].IntegerOrPropertyValue;

			// A missing entity is logged with the name that was used and returns Incomplete; the
			// cursor has already been set to advance.
			if ( entity != null )
			{
				entity.RotationDegrees = degrees;
				return ScriptCommandDispatcher.Result.Success;
			}

			ManticoreEngine.Logger.LogScript( CommandName, "INCOMPLETE", "Could not find entity: " + args[0].StringValue );
			return ScriptCommandDispatcher.Result.Incomplete;

		}

		/// <summary>
		/// Requires exactly two arguments: a literal string name and a literal integer angle.
		/// </summary>
		public bool IsValidSyntax( Variable[] args )
		{
			// We should have the entity name and the angle, reject any other count
			if ( args.Length != 2 )
				return false;

			if ( !args[0].ContainsString )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Entity Name' was not valid" );
				return false;
			}

			if ( !args[1].ContainsInteger )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Degrees' was not valid" );
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "SetAngle"; }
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
