/*
 * Script function that turns a level name into a file through the level table and asks the game
 * object manager to change to that level at a named spawn zone, with the players facing right.
 * IsValidSyntax checks the argument shape, which is exactly two string-or-property values. Execute
 * does the lookup and the change, then reports Success or Failed to the dispatcher.
 */
using System;
using CoreData2D;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Script function that loads a level from the level table by its name, with the players at the
    /// named spawn zone facing right. ChangeLevel does the same with a chosen direction.
    /// </summary>
    public class FN_LoadLevel : ICommand
    {
        #region Public Interface

        /// <summary>
        /// Both arguments are indexed without a count check; the count of two is only checked in
        /// IsValidSyntax.
        /// </summary>
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // 0 Level Name, 1 Spawn Name
            string levelName = args[0].StringOrPropertyValue;
            // A null or empty file name from the table means the name is unknown, and that case is
            // stopped below before any level change.
            string levelFile = ManticoreEngine.LevelTable.GetLevelFileName(levelName);
            string spawnName = args[1].StringOrPropertyValue;

            // The level must be known to the level table
            if (string.IsNullOrEmpty(levelFile))
            {
                // On this path NextCursorAction is left unset, unlike the success path, which asks
                // for Advance.
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", string.Format("The Level: {0} could not be found on disk", levelName));
                return ScriptCommandDispatcher.Result.Failed;
            }

            // The facing is always Right here, and the spawn name is passed on unchecked.
            ManticoreEngine.GOM.ChangeLevel(levelFile, spawnName, BaseEntity.Direction.Right);
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count returns false without a log entry; only the per-parameter
            // checks below write one.
            if (args.Length != 2)
            {
                return false;
            }
            else if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'LevelName' was not valid");
                return false;
            }
            else if (!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'TargetSpawnName' was not valid");
                return false;
            }

            return true;
        }
        #endregion

        #region Public Properties

        public string CommandName
        {
            get { return "LoadLevel"; }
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

        #region Private Data Members

        /// <summary>
        /// The first entry is the usage line, and the rest describe the parameters in argument
        /// order.
        /// </summary>
        private readonly string[] mDesc =
        {
            "LoadLevel [Level Name], [Spawn Name]",
            "The name of the level from the LTBL to load",
            "The name of the spawn zone in the new level to spawn at"
        };

        #endregion
    }
}
