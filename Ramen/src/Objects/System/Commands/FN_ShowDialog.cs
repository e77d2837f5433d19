/*
 * Script command ShowDialog hands a speaker name and one or more text pages to the HUD manager's
 * dialog, then advances the script cursor.
 */
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;


namespace Ramen.Objects.System.Commands
{
    public class FN_ShowDialog : ICommand
    {
		public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
			// Set to this so the command can wait for reading to the lineend
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

			string speaker = args[0].StringOrPropertyValue;
			// Every argument after the speaker becomes one page, in order; with args (speaker, a,
			// b), text is {a, b}.
			string[] text = new string[args.Length - 1];
			
			for (int i = 1; i < args.Length; i++)
			{
				text[i - 1] = args[i].StringOrPropertyValue;
			}

			Globals.HUDManager.SetDialog( speaker, text );

            return ScriptCommandDispatcher.Result.Success;
        }
        private string[] mDesc = new string[]
        {
            "ShowDialog [speaker], [\"page1\"\"page2\"\"page X]\"", 
            "The speaker's name",
			"Quotation delimited string, each quote block is a new page"		
        };
		public bool IsValidSyntax(Manticore.Objects.System.Variable[] args)
		{
			// Needs a speaker and at least one page; only the first two arguments are checked for
			// string or property content.
			if( args.Length < 2 )
			{
				return false;
			}

			if( args[ 0 ].ContainsStringOrProperty == false )
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Speaker' was not valid" );
				return false;
			}
			if( args[ 1 ].ContainsStringOrProperty == false )
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Text' was not valid" );
				return false;
			}
			return true;
		}

		public string CommandName
		{
			get { return "ShowDialog"; }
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
