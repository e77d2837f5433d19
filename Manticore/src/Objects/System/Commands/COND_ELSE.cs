namespace Manticore.Objects.System.Commands
{
	/// <summary>
	/// Marks the start of an ELSE branch. It is reached only at the end of a true IF's body, so it
	/// jumps to the ENDIF; a false IF resumes on the line after it.
	/// </summary>
	public class COND_ELSE : ICommand
	{
        private string[] mDesc = 
        { 
            "ELSE; must be paired with an IF" 
        };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
		{
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.UseEnd;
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
