namespace Manticore.Objects.System.Commands
{
    using Manticore.Objects;

    /// <summary>
    /// Toggles the state between the state specified on the entity specified with
    /// the properties on that entity specified for both a first and second state.
    /// 
    /// This assumes that the states will be switches between a pair of properties.
    /// It is suggested that if 3 or more states need to be compared, that a FN_Case
    /// block is implemented.
    /// </summary>
    public class FN_ToggleState : ICommand
    {
        #region ICommand Properties / Methods

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <param name="hostProcessor"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            // args[0] is used as a literal entity name, but the states and property names may also
            // come from property values.
            BaseEntity entity = ManticoreEngine.EntityManager[args[0].StringValue];
            string state1 = args[1].StringOrPropertyValue;
            string state1KVP = args[2].StringOrPropertyValue;
            string state2 = args[3].StringOrPropertyValue;
            string state2KVP = args[4].StringOrPropertyValue;

            // This check runs before the entity lookup, so a missing argument is reported even
            // when the entity does not exist either.
            if (string.IsNullOrEmpty(state1) || string.IsNullOrEmpty(state2) || string.IsNullOrEmpty(state1KVP) || string.IsNullOrEmpty(state2KVP))
            {
                ManticoreEngine.Logger.LogScript(
                    CommandName,
                    "INCOMPLETE",
                    "One or more arguments was null on entity: " + args[0].StringValue);
                return ScriptCommandDispatcher.Result.Incomplete;
            }


            if (entity != null)
            {
                string currentState = entity.DSM.CurrentState;
                if (currentState == null)
                {
                    // An entity with no current state reads as empty, so it never matches state1
                    // and falls through to state1.
                    currentState = string.Empty;
                }
                // Only an exact match with state1 goes to state2. Any other state, including
                // state2 itself or an unrelated one, switches to state1.
                if (currentState.Equals(state1))
                {
                    if (entity.Properties.ContainsProperty(state2KVP))
                    {
                        // The state is changed before the script is loaded, so the script runs
                        // with the new state already current.
                        entity.DSM.ChangeState(state2);

                        // Force execution of script property
                        string script = entity.Properties[state2KVP].Content;
                        // The script is handed to the global processor with the entity as its
                        // owner. This command returns Success as soon as the script is loaded.
                        ManticoreEngine.GlobalScriptProcessor.LoadScript(script, false, entity, null);

                        return ScriptCommandDispatcher.Result.Success;
                    }
                    ManticoreEngine.Logger.LogScript(
                        CommandName,
                        "INCOMPLETE",
                        string.Format("The entity: {0} does not contain a property named: {1}", args[0].StringValue, state2KVP));
                    return ScriptCommandDispatcher.Result.Incomplete;
                }
                if (entity.Properties.ContainsProperty(state1KVP))
                {
                    entity.DSM.ChangeState(state1);

                    // Force execution of script property
                    string script = entity.Properties[state1KVP].Content;
                    ManticoreEngine.GlobalScriptProcessor.LoadScript(script, false, entity, null);


                    return ScriptCommandDispatcher.Result.Success;
                }
                ManticoreEngine.Logger.LogScript(
                    CommandName,
                    "INCOMPLETE",
                    string.Format("The entity: {0} does not contain a property named: {1}", args[0].StringValue, state1KVP));
                return ScriptCommandDispatcher.Result.Incomplete;
            }
            ManticoreEngine.Logger.LogScript(
                CommandName,
                "INCOMPLETE",
                "Could not find entity: " + args[0].StringValue);
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        /// <summary>
        /// Returns true if the syntax of the command matches its own validation syntax
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool IsValidSyntax(Variable[] args)
        {
            // The argument count is checked first, so every index from 0 to 4 read in Execute
            // exists once this passes.
            if (args.Length != 5)
            {
                return false;
            }
            if (!args[0].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
                return false;
            }
            if (!args[1].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'State 1 Name' was not valid");
                return false;
            }
            if (!args[2].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'State 1 Property Name' was not valid");
                return false;
            }
            if (!args[3].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'State 2 Name' was not valid");
                return false;
            }
            if (!args[4].ContainsString)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'State 2 Property Name' was not valid");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the Command Name
        /// </summary>
        public string CommandName
        {
            get { return "ToggleState"; }
        }

        /// <summary>
        /// Returns the description used for auto-complete syntax help
        /// </summary>
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        /// <summary>
        /// Returns the command type of the command
        /// </summary>
        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion

        #region ICommand Private Variables

        /// <summary>
        /// Private Member variables
        /// </summary>
        string[] mDesc = 
        {
            "ToggleState [Entity Name], [State 1 Name], [State 1 Script Property Name], [State 2 Name], [State 2 Property Name]",
            "The name of the entity to toggle",
            "The name of the first state in the DSM to toggle from/to",
            "The name of the property in the entity to execute when this state is switched to",
            "The name of the second state in the DSM to toggle from/to",
            "The name of the property in the entity to execute when this state is switched to"
        };

        #endregion
    }
}
