/*
 * Script command that switches a metadata region on or off by its name. Execute resolves the name,
 * which may be a string or a property, and turns the second argument into a flag. It then asks the
 * engine's GOM to find the region and sets the region's Enabled flag when one is found.
 * IsValidSyntax requires a name followed by a plain integer.
 */
using Microsoft.Xna.Framework;
using Manticore.Level;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Enables or disables a region given its name
    /// </summary>
    class FN_SetRegionEnabled : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
            string regionName = args[0].StringOrPropertyValue;
            // Only the value 1 enables; any other integer, such as 2, disables the region.
            bool isEnabled = args[1].IntegerValue == 1;

            // FindRegion gives null for an unknown name, which the else branch below handles.
            MetadataRegion reg = ManticoreEngine.GOM.FindRegion(regionName);
            if (reg != null)
            {
                reg.Enabled = isEnabled;
                return ScriptCommandDispatcher.Result.Success;
            }
            else
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Could not find region named: " + regionName);
                // Logged as FAILED yet returns Incomplete, and the cursor still advances.
                return ScriptCommandDispatcher.Result.Incomplete;
            }
        }

        /// <summary>
        /// The checks run in order and stop at the first bad argument, so only one problem is
        /// logged.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            // Extra arguments beyond two are accepted and ignored.
            if (args.Length < 2)
                return false;
            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Region Name' was not valid");
                return false;
            }
            // The flag must be a literal integer; unlike MoveFwd's components, a property is not
            // accepted here, which matches Execute reading IntegerValue directly.
            if (!args[1].ContainsInteger)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED",
                    "Parameter: 'Enabled' was not valid");
                return false;
            }
            return true;
        }

        public string CommandName
        {
            get { return "SetRegionEnabled"; }
        }

        /// <summary>
        /// The usage line comes first, followed by one description per argument.
        /// </summary>
        private readonly string[] mDesc =
        {
            "SetRegionEnabled [region name] [0|1]", 
            "The name of the region", 
            "1 to Enable a region, 0 to disable a region"
        };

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
