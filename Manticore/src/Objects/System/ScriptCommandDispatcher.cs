using System;
using System.Collections.Generic;
using System.Linq;
using Manticore.Objects.System.Commands;
using Microsoft.Xna.Framework.Graphics;

namespace Manticore.Objects.System
{
    /// <summary>
    /// Registry mapping upper-cased command names to their command objects.
    /// </summary>
    public class ScriptCommandDispatcher
    {
        public enum CmdType
        {
            /// <summary>
            /// Asserts that the command should execute and control be passed back to the processor
            /// </summary>
            Function,
            /// <summary>
            /// Asserts that the start of a conditional block is encountered, and to either execute
            /// the next code block or to find the next 'COND_ELSE' key.
            /// </summary>
            Conditional_Begin,
            /// <summary>
            /// Asserts that execution should start or end when this block is encountered.
            /// </summary>
            Conditional_Else,
            /// <summary>
            /// Asserts that the end of a conditional block is encountered, and to continue execution
            /// from here.
            /// </summary>
            Conditional_End,
            /// <summary>
            /// Specifies a complex command added by a mod either in code or in script.
            /// </summary>
            Special,
        };

        public enum Result
        {
            /// <summary>
            /// Command Execution was sucessful
            /// </summary>
            Success,
            /// <summary>
            /// Command Execution failed, stop script execution completetly
            /// </summary>
            Failed,
            /// <summary>
            /// Command execution was incomplete, increment loop controller; loops will stop
            /// </summary>
            Incomplete,
            /// <summary>
            /// Command execution was interrupted, increment execution index, loops will not stop
            /// </summary>
            Interrupted,
            /// <summary>
            /// This command or algorithm is not available in full version. Please inform the user of this
            /// </summary>
            Unavailable,
        }

        /// <summary>
        /// Table of all available game commands
        /// </summary>
        private Dictionary<string, ICommand> mCommandTable;

        public ScriptCommandDispatcher()
        {
            // The registry is filled at construction, so FindCommand can be used at once.
            Initialize();
        }

        private void Initialize()
        {
            mCommandTable = new Dictionary<string, ICommand>();
            // Basic Functions
            AddCommand(new FN_ExitGame());
            AddCommand(new FN_SetFD());
            AddCommand(new FN_SetScriptLoop());
            AddCommand(new FN_RestartScript());
            
            // Variable methods
            AddCommand(new FN_Set());
            AddCommand(new FN_Add());
            AddCommand(new FN_LoadLevel());
            AddCommand(new FN_ChangeLevel());

            AddCommand(new FN_SetGlobal());
            AddCommand(new FN_GetGlobal());

            // Sound and animation
            AddCommand(new FN_PlaySound());
            AddCommand(new FN_PlayMusic());
            AddCommand(new FN_PlayAnimation());

            // Set Physics properties
            AddCommand(new FN_SetCollision());
            AddCommand(new FN_SetGravity());

            AddCommand(new FN_AddAngle());
            AddCommand(new FN_SetAngle());

            AddCommand(new FN_ChangeState());

            // Entity creation & destruction
            AddCommand(new FN_Spawn());
            AddCommand(new FN_Shoot());
            AddCommand(new FN_ShootAt());

            AddCommand(new FN_DoTask());
            AddCommand(new FN_Move());
            AddCommand(new FN_MoveFwd());
            AddCommand(new FN_PushBack());
            AddCommand(new FN_PauseTask());
            AddCommand(new FN_ResumeTask());

            //Set the Enabled region state
            AddCommand(new FN_SetRegionEnabled());

            AddCommand(new FN_GetDistanceToPlayer());
            AddCommand(new FN_GetClosestPlayer());

            AddCommand(new FN_FacePlayer());

            AddCommand(new FN_FaceEntity());

            AddCommand(new FN_Wait());
            
            AddCommand(new FN_GetStateName());
            AddCommand(new FN_ToggleState());

            // Basic Conditionals
            AddCommand(new COND_RUNONCE());
            AddCommand(new COND_ENDRUNONCE());

            AddCommand(new COND_IF());
            AddCommand(new COND_ELSE());
            AddCommand(new COND_ENDIF());

            AddCommand(new COND_IFANIMATIONCOMPLETE());
            AddCommand(new COND_ENDIFANIMATIONCOMPLETE());

            // Block openers and their closing commands are registered in pairs.
            AddCommand(new COND_IFONGROUND());
            AddCommand(new COND_ENDIFONGROUND());

            AddCommand(new COND_ATRANDOM());
            AddCommand(new COND_ENDATRANDOM());

            AddCommand(new COND_EVERY());
            AddCommand(new COND_ENDEVERY());
        }

        /// <summary>
        /// Adds the specified ICommand object type to the dispatch control by registering
        /// it with the registry of commands.
        /// </summary>
        public void AddCommand(ICommand command)
        {
            // Names are case-insensitive. A second command with the same name is silently ignored,
            // so the first registration wins.
            if (!mCommandTable.ContainsKey(command.CommandName.ToUpper()))
            {
                mCommandTable.Add(command.CommandName.ToUpper(), command);
            }
        }

        /// <summary>
        /// Attempts to find a registered command object that is identified by the 
        /// command name, and then returns it.
        /// </summary>
        public ICommand FindCommand(string commandName)
        {
            // Input is upper-cased to match stored keys; a null name throws here.
            commandName = commandName.ToUpper();
            if (mCommandTable.ContainsKey(commandName))
            {
                return mCommandTable[commandName];
            }
            // Null means an unknown command; callers must check for it.
            return null;
        }

        public int CommandCount
        {
            get { return mCommandTable.Count; }
        }
    }
}
