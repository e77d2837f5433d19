#region User Namespaces

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content; 
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input; 
using Microsoft.Xna.Framework.Storage;
#endregion

namespace Manticore
{
    /// <summary>
    /// PC specific implementation of saving and loading
    /// </summary>
    public class PCDataManager : DataManager
    {
        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PCDataManager()
        {
            mIsBusy = false;
            mStorageDevice = null;
            mAsyncResult = null;
            // On PC the data is read from this folder relative to the working directory, and no
            // storage device is used.
            mRawStorageFolder = "Content/";
        }

        #endregion

        #region Public PCDataManager-Specific Helpers

        /// <summary>
        /// PC doesn't care!  Will trigger the ready-to-save event right away
        /// </summary>
        /// <param name="forPlayer"></param>
        public override void BeginSaveData(PlayerIndex forPlayer)
        {
            // No device has to be chosen on PC, so the ready event fires at once, before this call
            // returns, unlike on console where it may come later from a callback.
            TriggerReadyToSaveEvent();
        }

        /// <summary>
        /// PC doesn't care
        /// </summary>
        /// <param name="forPlayer"></param>
        public override void BeginLoadData(PlayerIndex forPlayer)
        {
            TriggerReadyToLoadEvent();
        }

        #endregion
    }
}
