/*
 * Keeps the sound-effect and background-music volumes in a file named General.sav in the
 * application's isolated storage. LoadFromDisk reads that file and pushes its volumes into the
 * engine's sound system. When no file exists, LoadFromDisk instead writes a new one holding the
 * engine's current volumes. SaveToDisk writes whatever SaveData currently holds back to the same
 * file.
 */
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Manticore;

namespace Ramen
{
    /// <summary>
    /// Loads and saves the general settings file (sound volumes) in isolated storage.
    /// </summary>
    public class GeneralSaveDataHandler
    {
        private string mGeneralSaveFileName;
        private GeneralSaveData mSaveData;
        public GeneralSaveData SaveData { get { return mSaveData; } set { mSaveData = value; } }
        Guid uniqueId = Guid.NewGuid();
        private Object mSyncContainerOpening = new Object();
        
        public GeneralSaveDataHandler(DataManager dataMgr)
        {
            mGeneralSaveFileName = "General.sav";
        }

        /// <summary>
        /// If the file exists but LoadFromStorage returns null, the data is rebuilt from the
        /// engine's current volumes. Applying it below then leaves the volumes unchanged, and the
        /// file is not rewritten.
        /// </summary>
        private void LoadData()
        {
            IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();

            if (file.FileExists(mGeneralSaveFileName))
            {
                mSaveData = Ramen.SaveData.LoadFromStorage<GeneralSaveData>(mGeneralSaveFileName, file);
                if (mSaveData == null)
                {
                    mSaveData = new GeneralSaveData();
                    mSaveData.Initialize();
                }
                ManticoreEngine.Sound.FgSoundVolume = mSaveData.SoundEffectsVolume;
                ManticoreEngine.Sound.BgMusicVolume = mSaveData.BgMusicVolume;
            }
            else
            {
                mSaveData = new GeneralSaveData();
                mSaveData.Initialize();
                mSaveData.SaveToStorage<GeneralSaveData>(mGeneralSaveFileName, file);
            }
        }

        private void SaveDataToIsolatedStorage()
        {
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                mSaveData.SaveToStorage<GeneralSaveData>(mGeneralSaveFileName, isf);
            }
        }

        #region interface funcs
        public void LoadFromDisk()
        {
            LoadData();
        }

        /// <summary>
        /// Writes mSaveData as it stands. Only LoadFromDisk or the SaveData setter ever set it, so
        /// one of them must run before this.
        /// </summary>
        public void SaveToDisk()
        {
            SaveDataToIsolatedStorage();
        }
        #endregion
    }

    [XmlRootAttribute("GeneralSaveData", IsNullable = true)]
    public class GeneralSaveData : SaveData
    {
        /// <summary>
        /// The 0.5 defaults apply to any volume the file lacks when the serializer constructs the
        /// object; Initialize replaces both with the engine's live values.
        /// </summary>
        private float mSoundEffectsVolume = .5f;
        public float SoundEffectsVolume { get { return mSoundEffectsVolume; } set { mSoundEffectsVolume = value; } }
        private float mBgMusicVolume = .5f;
        public float BgMusicVolume { get { return mBgMusicVolume; } set { mBgMusicVolume = value; } }
        public GeneralSaveData()
        {
        }

        public override void Initialize()
        {
            mBgMusicVolume = ManticoreEngine.Sound.BgMusicVolume;
            mSoundEffectsVolume = ManticoreEngine.Sound.FgSoundVolume;
        }
    }
}
