/*
 * Three HUD buttons that take the player out of a paused in-game screen: retry reloads the current
 * level, play resumes, and next-level looks for the level after the current one. Each of them
 * resumes play by switching the HUD to in-game play, setting the current mode's execution back to
 * Normal and calling SetFrameDeferral. NextLevelButton searches the main world list first and the
 * tutorial world list second, loading each world's level table and asking it for the next file.
 * When neither list yields a level or an ending, it falls back to GoBackToLevelSelect.
 */
using System;
using System.Collections.Generic;

using System.IO;

using Ramen.Objects.System.UI.ElementFactory;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

using Manticore;
using Manticore.Level;
using Ramen.Objects.System.Level;

namespace Ramen.Objects.System.UI
{
    public class RetryButton : UIButton
    {
        public RetryButton(string name, UIControl parent)
            : base(name, parent)
        {
            Sprite.PlayAnimation(ButtonFactory.ButtonTypes.Retry.ToString());
        }

        public override void DoPressedWork()
        {
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
            Globals.GameModeMgr.CurrentMode.ExecMode = Ramen.GameMode.ExecutionMode.Normal;
            ManticoreEngine.Renderer.SetFrameDeferral();
            // Reloads the same level file at NextSpawnName, facing right.
            ManticoreEngine.GOM.ChangeLevel(ManticoreEngine.GOM.LevelFile, ManticoreEngine.GOM.NextSpawnName, Manticore.Objects.BaseEntity.Direction.Right);
        }

    }

    public class PlayButton : UIButton
    {
        public PlayButton(string name, UIControl parent)
            : base(name, parent)
        {
            Sprite.PlayAnimation(ButtonFactory.ButtonTypes.Play.ToString());
        }

        public override void DoPressedWork()
        {
            Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
            Globals.GameModeMgr.CurrentMode.ExecMode = Ramen.GameMode.ExecutionMode.Normal;
            // The level does not change here; only the pause state is lifted.
            ManticoreEngine.Renderer.SetFrameDeferral();
        }

    }

    public class NextLevelButton : UIButton
    {
        public NextLevelButton(string name, UIControl parent)
            :base (name, parent)
        {
            Sprite.PlayAnimation(ButtonFactory.ButtonTypes.Next.ToString());
        }

        public override void DoPressedWork()
        {
            
            string rootWorldDir = Path.Combine(GameSession.Instance().TitleContainerLocation, @"Content/World/");
           
           // A null result means one of four things: the current level was not in that list, the
           // trial limit refused the next level, or there was no next level and no outro. Any of
           // these moves the search on to the tutorial list.
           if(GoToNextLevel(rootWorldDir, GameSession.Instance().WorldList.Worlds) == null)
               if (GoToNextLevel(rootWorldDir, GameSession.Instance().TutorialWorldList.Worlds) == null)
                {
                    ManticoreEngine.Logger.LogMessage("Next level -> None, no ending found, going back to title screen");
                    GoBackToLevelSelect();
                }

            // Runs after every branch, including after a level change or mode change has already
            // started above.
            base.DoPressedWork();
        }

        private string GoToNextLevel(string worldFolder, List<WorldInfo> worldList)
        {
            foreach (WorldInfo info in worldList)
            {
                string mainLeveltxt = Path.Combine(worldFolder, info.WorldPath);
                LevelTableXML levelTable = LevelTableXML.Load(mainLeveltxt);
                // The first world whose table lists the current level decides the outcome, because
                // every path inside this block returns or breaks.
                if ( levelTable != null && levelTable.ContainsLevelByFileName(ManticoreEngine.GOM.CurrentLevel.LevelFile))
                {
                    string nextLevelFile = levelTable.GetNextLevelInfo(ManticoreEngine.GOM.CurrentLevel.LevelFile);

                    // These resume steps run before the trial check, so they take effect even when
                    // the method then returns null.
                    Globals.HUDManager.SetHUDMode(HUDManager.HUDMode.InGamePlaying);
                    Globals.GameModeMgr.CurrentMode.ExecMode = Ramen.GameMode.ExecutionMode.Normal;
                    ManticoreEngine.Renderer.SetFrameDeferral();
                    // With TrialModeLevelCount at 4, a next level at index 3 passes, while index 4
                    // or above returns null.
                    if (Guide.IsTrialMode && 
                        Globals.TrialModeLevelCount <= levelTable.GetLevelIndex(nextLevelFile))
                    {
                        return null;
                    }
                    if (!String.IsNullOrEmpty(nextLevelFile))
                    {
                        ManticoreEngine.Logger.LogMessage("Next Level -> " + nextLevelFile);
                        ManticoreEngine.GOM.ChangeLevel(nextLevelFile,ManticoreEngine.GOM.NextSpawnName, Manticore.Objects.BaseEntity.Direction.Right);
                        // An empty string marks success, and the caller only compares the result
                        // against null.
                        return "";
                    }
                    else if (!String.IsNullOrEmpty(info.OutroName))
                    {
                        ManticoreEngine.Logger.LogMessage("Next Level -> Play ending: " + info.OutroName);
                        // The parse ignores case but throws if OutroName matches no Cinematic
                        // value. The CreditsMode name goes to the new mode as a second argument.
                        Ramen.Modes.CinematicMode.Cinematic cinematic = (Ramen.Modes.CinematicMode.Cinematic)Enum.Parse(typeof(Ramen.Modes.CinematicMode.Cinematic), info.OutroName, true);
                        Globals.GameModeMgr.ChangeGameMode(GameModeManager.CinematicMode, new Object[] { cinematic, GameModeManager.CreditsMode });
                        return "";
                    }
                    // There is neither a next level nor an outro, so the search stops and the
                    // method returns null.
                    break;
                }
            }
            return null;
        }
    }
}
