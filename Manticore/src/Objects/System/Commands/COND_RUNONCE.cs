using Manticore;

namespace Manticore.Objects.System.Commands
{
	/// <summary>
	/// The first time the block is reached in a session it runs; later passes jump to the matching
	/// end line. RunOnceTriggered is kept per processor.
	/// </summary>
	public class COND_RUNONCE : ICommand
	{
		private string[] mDesc = { "Executes the following block no more than once per execution session"
								   };

		public ScriptCommandDispatcher.Result Execute( ScriptProcessor hostProcessor, Variable[] args )
		{
			// What this command does is make sure that script execution does not spam a command
			if ( !hostProcessor.RunOnceTriggered )
			{
				// Set the run once flag, and advance cursor to begin executing this block
				hostProcessor.RunOnceTriggered = true;
				hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
			}
			else
			{
				// Jump to our end line since the run once flag has been set
				hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.UseEnd;
			}	

			return ScriptCommandDispatcher.Result.Success;
		}

		public bool IsValidSyntax( Variable[] args )
		{
			// Arguments are ignored, so any list is accepted.
			return true;
		}

		public string CommandName
		{
			get { return "RUNONCE"; }
		}

		public string[] ParameterDescriptions
		{
			get { return mDesc; }
		}

		public ScriptCommandDispatcher.CmdType CommandType
		{
			get { return ScriptCommandDispatcher.CmdType.Conditional_Begin; }
		}
	}
}
