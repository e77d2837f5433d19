/*
 * Holds the player's saved progress as XML under the root element "SaveData". It stores a data
 * version, a flag forcing tutorial selection, and one WorldStatus per regular and tutorial world.
 * Initialize fills the progress list from the session's world lists. MakeProgressReport writes a
 * finished level's status into the selected world, unlocks the next level and saves through the
 * primary session.
 */
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Manticore;
using Manticore.Level;
using Ramen.Objects;

namespace Ramen
{
    [XmlRoot("SaveData", IsNullable = true)]
    public class PlayerSaveData : SaveData
    {
        #region Constructors
        public PlayerSaveData()
        {
            mWorldProgress = new List<WorldStatus>();
            // New saves start with the tutorial forced on.
            mForceTutorialSelected = true;
        }
        #endregion
        #region Public Methods
        public override void Initialize()
        {
            WorldStatus ws;
            // Entries are appended without clearing, so calling Initialize again on the same
            // object adds a second set.
            foreach (WorldInfo info in GameSession.Instance().WorldList.Worlds)
            {
                ws = WorldStatus.Instance();
                ws.WorldName = info.WorldName;
                ws.InitializeLevelStatuses(info);
                mWorldProgress.Add(ws);
            }
            foreach (WorldInfo info in GameSession.Instance().TutorialWorldList.Worlds)
            {
                // Tutorial worlds are created through the parameterized Instance overload rather
                // than the default one used above.
                ws = WorldStatus.Instance(25, false, 5, info.WorldName, null);
                ws.WorldName = info.WorldName;
                ws.InitializeLevelStatuses(info);
                mWorldProgress.Add(ws);
            }
        }
        /// <summary>
        /// Updates the first world whose name matches the selected one. It still saves to disk when
        /// no world was selected (DevMode) or none matches.
        /// </summary>
        internal void MakeProgressReport(LevelStatus stat)
        {
            WorldInfo worldInfo = GameSession.Instance().GetPrimarySession().SelectedWorldInfo;
            foreach (WorldStatus world in mWorldProgress)
            {
                if (worldInfo != null && world.WorldName == worldInfo.WorldName)
                {
                    Level level = worldInfo.GetSelectedLevel();
                    // The level's file and name are copied into stat before SetLevelStatus stores
                    // it, and UnlockNextLevel receives the same filled-in stat.
                    stat.LevelPath = level.LevelFile;
                    stat.LevelName = level.Name;
                    world.SetLevelStatus(stat);
                    world.UnlockNextLevel(stat);
                    break;
                }
            }
            GameSession.Instance().GetPrimarySession().SaveToDisk();
        }
        #endregion
        #region Properties
        public int DataVersion 
        { 
            get { return mDataVersion; } 
            set { mDataVersion = value; } 
        }

        public bool ForceTutorialSelected 
        { 
            get { return mForceTutorialSelected; } 
            set { mForceTutorialSelected = value; } 
        }

        public List<WorldStatus> WorldProgressInfo
        {
            get { return mWorldProgress; }
            set { mWorldProgress = value; }
        }
        #endregion
        #region Member Variables
        private int mDataVersion;
        private bool mForceTutorialSelected;

        private List<WorldStatus> mWorldProgress;
        #endregion

    }//PlayerSaveData

}//Ramen
