#region Using Statements

using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using Manticore;
using Microsoft.Xna.Framework;

#endregion

namespace Manticore
{
    /// <summary>
    /// DataManager allows all serializers and loaders to save and load information.
    /// These methods must be implemented by the user to handle the various platforms'
    /// particular methods.  Initially the design was to have a custom DataManager per
    /// platform, but with the layout of PC/XNA Storage Device, it doesn't seem nessary.
    /// It would make the code more implementation baised.  Right now the important distinction
    /// is the raw strings that are passed back in the file paths.  Since the paths are given
    /// we will be using this method for now.
    /// </summary>
    public class DataManager
    {
        /// <summary>
        /// Handlers receive the device and raw folder captured when the event fires; either may be
        /// null if no device has been selected.
        /// </summary>
        public delegate void DataAccessHandler(StorageDevice device, string rawStorageFolder);

        protected bool mIsBusy = false;
        protected IAsyncResult mAsyncResult;

        protected StorageDevice mStorageDevice;
        protected string mRawStorageFolder;

        #region Events
        /// <summary>
        /// Occurs when the data manager is ready to save data
        /// </summary>
        public event DataAccessHandler SaveDataEvent;

        /// <summary>
        /// Occurs when the data manager is ready to load data
        /// </summary>
        public event DataAccessHandler LoadDataEvent;
        #endregion

        /// <summary>
        /// Default CTOR, but we aren't going to use it because it'll have no player index
        /// </summary>
        public DataManager()
        {                      
            // Starts with no folder and no device; a subclass sets both before raising the ready
            // events.
            mRawStorageFolder = null;
        }




        /// <summary>
        /// Helper function that triggers the save event, which will notify its listeners
        /// that we are ready to read and write
        /// </summary>
        protected void TriggerReadyToSaveEvent()
        {
            // Invokes handlers synchronously on the calling thread.
            if (SaveDataEvent != null)
            {
                SaveDataEvent(mStorageDevice, mRawStorageFolder);
            }
        }

        /// <summary>
        /// Helper function that triggers the load event, which will notify its listeners
        /// that we are ready to read and write
        /// </summary>
        protected void TriggerReadyToLoadEvent()
        {
            if (LoadDataEvent != null)
            {
                LoadDataEvent(mStorageDevice, mRawStorageFolder);
            }
        }



        /// <summary>
        /// Starts the async call to save data.  When it saves it should trigger the corresponding "ready"
        /// event so callers can easily wrap their code.
        /// </summary>
        /// <param name="forPlayer"></param>
        public virtual void BeginSaveData(PlayerIndex forPlayer)
        {                        
        }

        /// <summary>
        /// Starts the async call to load data.  When it loads it should trigger the corresponding "ready"
        /// event so callers can easily wrap their code.
        /// </summary>
        /// <param name="forPlayer"></param>
        public virtual void BeginLoadData(PlayerIndex forPlayer)
        {          
        }



        /// <summary>
        /// Flag whether the data manager is in use or not.  If busy the device
        /// is unavailable for use.
        /// </summary>
        public bool IsBusy
        {
            // Only subclasses set mIsBusy; the base class never changes it from false.
            get { return mIsBusy; }
        }


        /// <summary>
        /// The storage device in use
        /// </summary>
        public StorageDevice CurrentStorageDevice
        {
            get { return mStorageDevice; }
        }


        /// <summary>
        /// The raw storage folder if in use
        /// </summary>
        public string RawStorageFolder
        {
            get { return mRawStorageFolder; }
        }

    }
}
