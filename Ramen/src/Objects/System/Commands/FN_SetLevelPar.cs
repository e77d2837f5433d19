/*
 * Script command SetLevelPar: it copies four integer arguments into the global level par, then
 * reinitializes the score of every player so later scoring compares against the new values.
 */
using System;
using Manticore.Objects.System;
using Ramen.Objects.System.Level;
using Manticore;

namespace Ramen.Objects.System.Commands
{
    public class FN_SetLevelPar : ICommand
    {
        #region ICommandImplementation

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            // IsValidSyntax requires all four arguments to be integers, so they are read as such.
            int parTime =    args[0].IntegerValue;
            int parAlert =    args[1].IntegerValue;
            int parNoodles = args[2].IntegerValue;
            int parMax =      args[3].IntegerValue;

            // The first argument is read as seconds; for example SetLevelPar 120, 2, 5, 100 gives
            // a par time of two minutes, two alert events, five noodles and a maximum score of
            // 100.
            Globals.CurrentLevelPar.AmountOfTimeToComplete = TimeSpan.FromSeconds(parTime);
            Globals.CurrentLevelPar.AlertEvents = parAlert;
            Globals.CurrentLevelPar.NoodlesCollected = parNoodles;
            Globals.CurrentLevelPar.MaxScore = parMax;

            // The foreach casts every entry in Players to PlayerEntity, so a non-player entry
            // there would throw an InvalidCastException.
            foreach (PlayerEntity e in ManticoreEngine.GOM.Players)
            {
                e.InitializeScore();
            }

            return ScriptCommandDispatcher.Result.Success;
        }

        public bool IsValidSyntax(Variable[] args)
        {
            // The count is checked first so the index reads below cannot go out of range.
            if (args.Length != 4)
                return false;
            if (!args[0].ContainsInteger)
                return false;
            if (!args[1].ContainsInteger)
                return false;
            if (!args[2].ContainsInteger)
                return false;
            if (!args[3].ContainsInteger)
                return false;
            return true;
        }
        
        public string CommandName
        {
            get { return "SetLevelPar"; }
        }
        
        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }
        
        public ScriptCommandDispatcher.CmdType CommandType
        {
            get
            {
                return ScriptCommandDispatcher.CmdType.Function;
            }
        }

        private string[] mDesc = new string[]{
            "SetLevelPar [ParTimeForLevel], [ParAlertEvents], [MinNoodlesToCollect], [MaxScore]"
		};

        #endregion
    }
}
