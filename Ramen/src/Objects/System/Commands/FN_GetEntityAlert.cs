/*
 * Script function that reads an actor entity's alert flag into a script variable as 1 or 0.
 * Execute indexes both arguments without a length check, so it relies on IsValidSyntax having
 * accepted exactly two arguments first.
 */
using System;
using Manticore.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_GetEntityAlert : ICommand
    {
        private readonly string[] mDesc = new string[]
        {
          "GetEntityAlert [entity], [out var]",
          "The entity to change its alert flag",
          "The variable to write the value to"
        };

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The cursor advances whether or not the entity is found, so a missing entity never
            // stalls the script.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string entityName = args[0].StringOrPropertyValue;
            // The entity argument is resolved through StringOrPropertyValue, but the output
            // argument is read raw, so the variable's name is used rather than its value.
            string varName = args[1].RawStringValue;
            

            // The `as` cast gives null for a name that resolves to a non-actor entity, which then
            // takes the same not-found path.
            ActorEntity ent = Manticore.ManticoreEngine.EntityManager[entityName] as ActorEntity;

            if (ent != null)
            {
                int isAlert = ent.IsAlert ? 1 : 0;
                hostProcessor.Runspace.SetVariable(varName, isAlert);
            }
            else
            {
                // The output variable is left unchanged and Success is still returned, so the
                // result alone does not show the miss.
                Manticore.ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", String.Format("The entity {0} was not found", entityName));
            }


            return ScriptCommandDispatcher.Result.Success;
        }


        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length != 2) { return false; }

            if (args[0].ContainsStringOrProperty == false)
            {
                Manticore.ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity' was not valid");
                return false;
            }

            if (args[1].ContainsStringOrProperty == false)
            {
                Manticore.ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Out Var' was not valid");
                return false;
            }

     
            return true;
        }

        public string CommandName
        {
            get { return "GetEntityAlert"; }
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
