namespace Manticore.Objects.System.Commands
{
	/// <summary>
	/// Marks the start of an ELSE branch. The block type tells the dispatcher how to pair it with
	/// its IF; this command only moves on.
	/// </summary>
	public class COND_ELSE : ICommand
	{
        private string[] mDesc = 
        { 
            "ELSE; must be paired with an IF" 
        };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
		{
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            return ScriptCommandDispatcher.Result.Success;
		}

        public bool IsValidSyntax(Variable[] args)
		{
			// Any arguments are accepted.
			return true;
		}

		public string CommandName { get { return "ELSE"; } }

	    public string[] ParameterDescriptions
	    {
            get { return mDesc; }
	    }

	    public ScriptCommandDispatcher.CmdType CommandType
	    {
            get { return ScriptCommandDispatcher.CmdType.Conditional_Else; }
	    }
	}
}
