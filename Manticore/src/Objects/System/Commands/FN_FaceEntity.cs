/*
 * Script command that turns a source entity to face one of four directions toward a target entity,
 * looking both up by name in the entity manager. The direction comes from the angle between the x
 * axis and the source-to-target pointing vector. A comparison of Y positions then settles whether
 * the vertical choice is Up or Down.
 */
using Microsoft.Xna.Framework;
using Manticore.Physics;

namespace Manticore.Objects.System.Commands
{
	public class FN_FaceEntity : ICommand
	{
		private string[] mDesc = { "FaceEntity [source entity], [target entity]", "Who's doing the facing", "Who you're facing towards" };

		public ScriptCommandDispatcher.Result Execute( ScriptProcessor hostProcessor, Variable[] args )
		{
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
			BaseEntity source = ManticoreEngine.EntityManager[args[0].StringValue];
			BaseEntity target = ManticoreEngine.EntityManager[args[1].StringValue];
			// Only a missing source yields Incomplete. If the target is missing, facing is left
			// unchanged and Success is still returned.
			if ( source != null )
			{
				if ( target != null )
				{
					Vector2 vecPointing = VectorLib.GetPointingVector( source, target );
					Vector2 xAxis = new Vector2( 1, 0 );

					float fAngle = VectorLib.FindAngleBetween( xAxis, vecPointing );

					// The angle alone does not tell above from below, so this Y comparison picks
					// Up or Down; equal Y counts as above. Angles strictly between 45 and 135
					// choose the vertical direction. Other angles up to 135, or at least 315,
					// choose Right, and everything else chooses Left.
					if ( target.Y <= source.Y )
					{
						if ( fAngle > 45 && fAngle < 135 )
							source.Facing = BaseEntity.Direction.Up;
						else if ( fAngle <= 135 || fAngle >= 315 )
							source.Facing = BaseEntity.Direction.Right;
						else
							source.Facing = BaseEntity.Direction.Left;
					}
					else
					{
						if ( fAngle > 45 && fAngle < 135 )
							source.Facing = BaseEntity.Direction.Down;
						else if ( fAngle <= 135 || fAngle >= 315 )
							source.Facing = BaseEntity.Direction.Right;
						else
							source.Facing = BaseEntity.Direction.Left;
					}
				}
				return ScriptCommandDispatcher.Result.Success;
			}
			return ScriptCommandDispatcher.Result.Incomplete;
		}

		public bool IsValidSyntax( Variable[] args )
		{
			// We should have the source and target entity names, reject any other count
			if ( args.Length != 2 )
				return false;

			if ( !args[0].ContainsString )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Src Entity Name' was not valid" );
				return false;
			}

			if ( !args[1].ContainsString )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Target Entity Name' was not valid" );
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "FaceEntity"; }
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
