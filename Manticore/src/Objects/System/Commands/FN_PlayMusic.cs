
/*
 * A script function that switches the background music to a named sound, optionally fading it in.
 * The name may be a string or a property. An optional second integer argument chooses between an
 * immediate PlaySound on the background channel and PlayMusicWithFade.
 */
namespace Manticore.Objects.System.Commands
{
    public class FN_PlayMusic : ICommand
    {
        public string CommandName
        {
            get { return "PlayMusic"; }
        }

        private readonly string[] mDesc = new string[] { "PlayMusic [sound name] (Do fade?)",
                                                         "The name of the music to play",
                                                         "Optional: Fade the music in; 1 or 0"};
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Advance is set first, and Execute always returns Success because this command does
            // no lookup of the sound name itself.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            string soundName = args[0].StringOrPropertyValue;
            bool doFade = false;
            if (args.Length >= 2)
            {
                // Only the exact value 1 turns on fading; 0, 2 or any other integer plays without
                // a fade.
                doFade = (args[1].IntegerValue == 1);
            }

            ManticoreEngine.Logger.LogMessage(string.Format("Changing music to: {0} with fade: {1} ", soundName, doFade));
            if (!doFade)
                ManticoreEngine.Sound.PlaySound(soundName, 0.0f, true, SoundManager.PlayChannels.Background, SoundManager.PlayType.None);
            else
                ManticoreEngine.Sound.PlayMusicWithFade(soundName, true, 0.005f);

            return ScriptCommandDispatcher.Result.Success;    
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // At least one argument is required. Arguments past the second are not checked here
            // and Execute ignores them.
            if (args.Length < 1)
                return false;

            // Ensure the first parameter is a string or string property
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Music Name' was not valid");
                return false;
            }

            // Ensure the second parameter is an integer value if provided
            if (args.Length >= 2 && !args[1].ContainsInteger)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Fade' was not valid");
                return false;
            }

            return true;
        }
    }
}
