/*
 * Implements the SetFD script command, which assigns an integer of zero or more to a named
 * entity's FrameDelay. IsValidSyntax requires exactly two arguments, a string name followed by
 * that integer. Execute looks the entity up and assigns the value; if the name is not found, it
 * logs and returns Incomplete.
 */
using Microsoft.Xna.Framework.Input;
using Manticore.Objects.System;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Set the frame delay of an entity's sprite.
    /// </summary>
    public class FN_SetFD : ICommand
    {
        /// <summary>
        /// The first entry describes the command; the others describe its two parameters in order.
        /// </summary>
        private string[] mDesc = new string[] { "Sets the Frame Delay for an entity", "Target entity", "An integer for the FD" };

        #region ICommand Members

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            
            BaseEntity targetEntity = ManticoreEngine.EntityManager[args[0].StringValue];
            // Read as IntegerOrPropertyValue, while IsValidSyntax checks ContainsInteger and
            // IntegerValue, so the zero-or-more rule is checked against IntegerValue.
            int fd = args[1].IntegerOrPropertyValue;

            if (targetEntity != null)
            {
                targetEntity.FrameDelay = fd;
                return ScriptCommandDispatcher.Result.Success;
            }

            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find entity: " + args[0].StringValue);
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count returns false without logging; the other failures log which
            // parameter was rejected.
            if (args.Length != 2)
                return false;

            if (args[0].ContainsString == false)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false;
            }

            if (args[1].ContainsInteger == false)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'FD' was not valid");
                return false;
            }

            if (args[1].IntegerValue < 0)
            {
                ManticoreEngine.Logger.LogScript(this.CommandName, "FAILED", "Parameter: 'FD' cannot be negative");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "SetFD"; }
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
