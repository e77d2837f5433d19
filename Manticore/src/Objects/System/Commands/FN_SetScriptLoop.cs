/*
 * Script command that turns continuous looping of the host script processor on or off from a
 * single integer argument.
 */
namespace Manticore.Objects.System.Commands
{
	public class FN_SetScriptLoop : ICommand
	{
		private readonly string[] mDesc = { "SetScriptLoop" };

		public ScriptCommandDispatcher.Result Execute( ScriptProcessor hostProcessor, Variable[] args )
		{
			int val = args[0].IntegerValue;
			// Zero disables looping and any other value enables it, so 1, -1 and 5 all turn it on.
			bool bEnabled = val == 0 ? false : true;
			hostProcessor.IsContinuous = bEnabled;

			return ScriptCommandDispatcher.Result.Success;
		}

		public bool IsValidSyntax( Variable[] args )
		{
			if ( args.Length != 1 )
				return false;

			if ( !args[0].ContainsInteger )
			{
				Manticore.ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'LoopEnabled' was not valid" );
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "SetScriptLoop"; }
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
