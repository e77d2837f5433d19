/*
 * Script command that moves play to another level. It takes three string-or-property arguments: a
 * level name resolved through the level table, a spawn zone name and a facing direction. It
 * returns Failed, without setting a cursor action, when the direction does not parse or the level
 * table yields no file name; otherwise it asks the GOM to change level and advances the cursor.
 */
using System;
using System.Linq;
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
    public class FN_ChangeLevel : ICommand
    {
        #region Public Interface

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // 0 Level Name, 1 Spawn Name, 2 Direction (Opt)
            string levelName = args[0].StringOrPropertyValue;
            // The lookup runs before any checks, but its result is tested only after the direction
            // has parsed.
            string levelFile = ManticoreEngine.LevelTable.GetLevelFileName(levelName);
            string spawnName = args[1].StringOrPropertyValue;
            BaseEntity.Direction targetDirection;

            try
            {
                // Parsing ignores case, so "left", "Left" and "LEFT" all match; an empty or
                // unknown name throws ArgumentException.
                targetDirection = (BaseEntity.Direction)Enum.Parse(typeof(BaseEntity.Direction), args[2].StringOrPropertyValue, true);
            }
            catch (ArgumentException)
            {
                // ArgumentNullException derives from ArgumentException, so a null direction string
                // ends here too.
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Syntax error, Direction was not valid");
                return ScriptCommandDispatcher.Result.Failed;
            }

            // The level must be known to the level table
            if (string.IsNullOrEmpty(levelFile))
            {
                // The test is only for a null or empty name from the level table; the file is not
                // opened here.
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", string.Format("The Level: {0} could not be found on disk", levelName));
                return ScriptCommandDispatcher.Result.Failed;
            }

            // Command successfully executed its code, advance the instruction cursor
            ManticoreEngine.GOM.ChangeLevel(levelFile, spawnName, targetDirection);
            // Set only after ChangeLevel has been called, so the failure paths above leave the
            // cursor action unchanged.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong argument count fails without logging; each bad argument after that logs the
            // parameter it rejected.
            if(args.Length != 3)
            {
                return false;
            }
            else if(!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'LevelName' was not valid");
                return false;
            }
            else if(!args[1].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'TargetSpawnName' was not valid");
                return false;
            }
            else if(!args[2].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'SpawnDirection' was not valid");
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
            get { return "ChangeLevel"; }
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
            // A Function command opens no nested block, unlike the conditional commands.
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }

        #endregion

        #region Private Data Members

        /// <summary>
        /// The first entry is the usage line, followed by one description per argument in argument
        /// order.
        /// </summary>
        private readonly string[] mDesc =
        {
            "ChangeLevel [Level Name], [Spawn Name], [Direction]",
            "The name of the level from the LTBL to change to",
            "The name of the spawn zone in the new level to spawn at",
            "The direction to face when spawned (Left or Right)"
        };

        #endregion
    }
}
