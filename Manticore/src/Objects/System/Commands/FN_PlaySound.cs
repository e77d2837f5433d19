/*
 * Implements the PlaySound script command: IsValidSyntax accepts exactly one string-or-property
 * argument, and Execute resolves it to a sound name and passes it to ManticoreEngine.Sound.
 */
using Microsoft.Xna.Framework.Input;
using Manticore.Objects.System;
using Manticore.Graphics;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Plays a named sound through the global SoundManager.
    /// </summary>
    public class FN_PlaySound : ICommand
    {
        /// <summary>
        /// The first entry is the usage line and the second describes the single argument.
        /// </summary>
        private readonly string[] mDesc = new string[]
        {
            "PlaySound [sound name]",
            "The name of the sound to play"
        };

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // Success is returned no matter whether the sound exists, because this command never
            // checks the result of PlaySound.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            
            // A property reference resolves here, so the sound can be picked from a value looked
            // up at run time.
            string soundName = args[0].StringOrPropertyValue;

            // Sound is not created in the engine's static constructor, so game code must assign it
            // before this runs.
            ManticoreEngine.Sound.PlaySound(soundName);

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count is rejected without a log message, unlike a bad argument
            // type.
            if (args.Length != 1)
                return false;

            if (args[0].ContainsStringOrProperty == false)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Sound Name' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "PlaySound"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion
    }
}
