/*
 * Implements the MakeSound script command, which adds a virtual sound event to the game object
 * manager's VirtualSoundMapper. Execute reads four integer-or-property arguments, namely sound
 * type, radius, and the X and Y position, and passes them to AddSound. IsValidSyntax requires
 * exactly four such arguments and logs the first one that fails. Execute always advances the
 * script cursor and reports Success.
 */
using System;
using Manticore.Objects.System;
using Manticore.Objects.System.Tasks;
using static Manticore.Graphics.DisplayList;
using Microsoft.Xna.Framework;
using Manticore;
using Ramen.Objects.System.UI;

namespace Ramen.Objects.System.Commands
{
    /// <summary>
    /// Makes a sound at the given location, with the given sound type, to the specified radius.
    /// </summary>
    public class FN_MakeSound : ICommand
    {
        #region Fields 

        /// <summary>
        /// The usage line comes first, then one line per argument in the order Execute reads them.
        /// </summary>
        private readonly string[] mDesc = new string[] { "MakeSound [type], [radius], [x component], [y component]",
                                                        "Type of sound: 0=Suspicious, 1=Alert, 2=CallForHelp",
                                                        "The maximum radius (in pixels) the sound will travel",
                                                        "The X position", "The Y position" };
        #endregion

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            // The integer argument is cast directly to SoundType.
            SoundEvent.SoundType SoundType = (SoundEvent.SoundType)args[0].IntegerOrPropertyValue;
            // Radius and both coordinates are read as integers and widened to float, so a radius
            // written as 300 becomes 300f and fractional values cannot be given.
            float Radius = args[1].IntegerOrPropertyValue;
            float ComponentX = args[2].IntegerOrPropertyValue;
            // The two coordinates become the sound's position; GOM is cast to the game's GOM type
            // to reach VirtualSoundMapper.
            float ComponentY = args[3].IntegerOrPropertyValue;
            
            (ManticoreEngine.GOM as GOM).VirtualSoundMapper.AddSound(new Vector2(ComponentX, ComponentY),
                                                Radius, SoundType, true );

            // Success is returned unconditionally once the sound has been added.
            return ScriptCommandDispatcher.Result.Success;
        }


        public bool IsValidSyntax(Variable[] args)
        {
            // The count must be exactly four; a wrong count returns false without a log entry.
            if (args.Length != 4)
                return false;

            // Arguments are checked in order and the first invalid one is logged by name and ends
            // the check, so at most one failure message is written per call.
            if (!args[0].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Sound Type' was not valid");
                return false;
            }

            if (!args[1].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Radius' was not valid");
                return false;
            }

            if (!args[2].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'X Component' was not valid");
                return false;
            }

            if (!args[3].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Y Component' was not valid");
                return false;
            }

            return true;
        }

        #region Properties

        public string CommandName
        {
            get { return "MakeSound"; }
        }

        
        public string[] ParameterDescriptions
        {
            get
            {
                return mDesc;
            }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
        #endregion
    }
}
