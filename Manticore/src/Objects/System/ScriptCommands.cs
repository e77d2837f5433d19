using Manticore.Objects.System.Commands;
using Manticore.Objects.System.Movement;

namespace Manticore.Objects.System
{
    /// <summary>
    /// Describes and dynamic state according to the .eml file format. 
    /// </summary>
    public struct DynamicStateInfo
    {
        public string StateName;
        public string AnimationName;
        /// <summary>
        /// Marks AnimationName as a base name rather than a full animation name.
        /// </summary>
        public bool IsAnimationABaseName; //Hack
        public string Script;
        public bool KillOnAnimationFinish;
    }

    /// <summary>
    /// Each command sets its own NextCursorAction. The commands shown here return Incomplete when a
    /// lookup fails at run time and Success otherwise.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Execute the opcode, we return an enum that is the return value of the command (does it cause the ScriptProcessor to wait? did it fail for some reason?)
        /// Pass in an instance of the ScriptProcessor that is around and an array of Variables that are the parameters being passed into the method.
        /// </summary>
        ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args);

        /// <summary>
        /// Returns whether or not the variables pased in are valid for this method.
        /// </summary>
        bool IsValidSyntax(Variable[] args);

        /// <summary>
        /// The output name of the command. If this isn't found by the ScriptCommandDispatcher, it does not exist.
        /// </summary>
        string CommandName { get; }

        /// <summary>
        /// Text descriptions of each of the commands parameters.
        /// </summary>
        string[] ParameterDescriptions { get; }

        /// <summary>
        /// This is CmdType.Function, the other is CmdType.Conditional.
        /// </summary>
        ScriptCommandDispatcher.CmdType CommandType { get; }
    }
}
