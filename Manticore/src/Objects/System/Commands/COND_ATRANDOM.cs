using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CoreData2D; 

namespace Manticore.Objects.System.Commands
{
    public class COND_ATRANDOM : ICommand
    {
        #region Public Interface

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // 0 is Percent chance
            int chanceVal = args[0].IntegerOrPropertyValue;
            // Next(100) returns 0 to 99, so this gives 1 to 100. A chance of N passes when the
            // roll is at most N: 0 never passes and 100 always does.
            int randomValue = Globals.Rand.Next(100) + 1;   // Rand is non-inclusive, so we increment by 1

            // Make sure our chance value is valid, if not --> fail the instruction
            if (chanceVal < 0 || chanceVal > 100)
            {
                // Skip the nested block
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.UseEnd;

                ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "The 'Chance' was out of range: " + chanceVal);

                return ScriptCommandDispatcher.Result.Incomplete;
            }

            if (randomValue <= chanceVal)
            {
                // Valid block--continue down the nested block
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            }
            else
            {
                // Invalid block
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.UseEnd;
            }

            // We were successful in executing our argument values
            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 1)
            {
                return false;
            }
            else if (!args[0].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Chance' was not valid");
                return false;
            }

            return true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The name used to reference this command.  Case-Insensitive.
        /// </summary>
        public string CommandName
        {
            get { return "ATRANDOM"; }
        }

        /// <summary>
        /// An array of descriptoions, in the form of strings, for all the 
        /// acceptable parameters to this command.
        /// </summary>
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        /// <summary>
        /// A command type to specify the type of action this command will take
        /// </summary>
        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Conditional_Begin; }
        }

        #endregion

        // Private Data Members
        private string[] mDesc = { "ATRANDOM [percent chance of occurring]" };
    }
}
