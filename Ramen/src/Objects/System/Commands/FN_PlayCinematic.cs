/*
 * Script command PlayCinematic switches the game to CinematicMode and tells it which cinematic to
 * play and where to go afterward. The first argument is parsed case-insensitively into the
 * Cinematic enum. The second is a level name, or the string "null" to return to the title screen's
 * level list in the world that holds the current level. An unknown cinematic name is logged and
 * returns Failed without advancing the script cursor.
 */
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;
using Ramen.Modes;
using static Ramen.Modes.CinematicMode;
using Ramen.Objects;
using System;
using System.IO;
using Manticore.Level;

namespace Ramen.Objects.System.Commands
{
    public class FN_PlayCinematic : ICommand
    {
        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
			string cinematicName = args[0].StringOrPropertyValue;
			object nextLevelOrState = args[1].StringOrPropertyValue;
			// Defaults used when a level name is given: InGameMode, the level name as the next
			// state, and "SpawnA" as the world argument.
			string nextGameMode = "InGameMode";
			object world = "SpawnA";

			try
			{
				// Enum.Parse throws ArgumentException for a name not in the enum, which lands in
				// the catch below.
				Ramen.Modes.CinematicMode.Cinematic cinematic = (Ramen.Modes.CinematicMode.Cinematic)Enum.Parse(typeof(Ramen.Modes.CinematicMode.Cinematic), cinematicName, true);
				
				// If they defined null as the level, the engine will go to TitleScreenState after the 
				//cinematic ends.
				if ((string)nextLevelOrState == "null")
				{
					nextGameMode = "TitleScreenMode";
					nextLevelOrState = TitleScreenMode.TitleScreenState.WaitForLevel;

					// Now we search through all the worlds for the one that contains our target level
					// after the cinematic ends.
					string container = Path.Combine(GameSession.Instance().TitleContainerLocation,
						"Content/World/");

					WorldInfo target = null;

					// Each world's level table is loaded from Content/World under the title
					// container, and a table that fails to load (null) is skipped. The first table
					// that lists the current level file wins; if none match, world is passed as
					// null.
					foreach (WorldInfo w in GameSession.Instance().WorldList.Worlds)
					{
						string path = Path.Combine(container, w.WorldPath);
						LevelTableXML xml = LevelTableXML.Load(path);

						if (xml != null)
						{
							if (xml.ContainsLevelByFileName(ManticoreEngine.GOM.CurrentLevel.LevelFile))
							{
								target = w;
								break;
							}
						}
					}

					world = target;
				}

				ManticoreEngine.Logger.LogMessage("Changing to cinematic: " + cinematic.ToString());
				Globals.GameModeMgr.ChangeGameMode("CinematicMode", cinematic, nextGameMode, 
					nextLevelOrState, world);
			}
			catch (ArgumentException)
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", cinematicName + " was not a valid cinematic to play" );
                return ScriptCommandDispatcher.Result.Failed;
			}

			// Set to this so the command can wait and someone can use task state
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            return ScriptCommandDispatcher.Result.Success;
        }
		/// <summary>
		/// Usage text: the signature line, then one description per parameter.
		/// </summary>
		private readonly string[] mDesc = new string[]
        {
            "PlayCinematic [Cinematic Name], [Level to Load After]", 
            "The name of the cinematic to change to (prologue | epilogue)",
			"The name of the level (with extension) to load after cinematic is done. 'null' will go to Title screen level list after the cinematic instead."
        };

		public bool IsValidSyntax(Manticore.Objects.System.Variable[] args)
		{
			if(args.Length != 2)
			{
				return false;
			}

			if( args[ 0 ].ContainsStringOrProperty == false )
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Cinematic Name' was not valid" );
				return false;
			}
			if( args[ 1 ].ContainsStringOrProperty == false )
			{
				ManticoreEngine.Logger.LogScript( CommandName, "FAILED", "Parameter: 'Level to Load After' was not valid" );
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "PlayCinematic"; }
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
