#region User Namespaces

using System;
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
    /// XBOX specific implementation of saving and loading
    /// </summary>
    public class XBOXDataManager : DataManager
    {
        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public XBOXDataManager()
        {
            // Starts with no device chosen, so the first save or load request always shows the
            // selector.
            mIsBusy = false;
            mStorageDevice = null;
            mAsyncResult = null;
        }

        #endregion

        #region Private XBOXDataManager-Specific Helpers

        /// <summary>
        /// Returns true if a new storage device is required to be chosen by the player
        /// </summary>
        /// <returns></returns>
        private bool NeedsNewStorageDevice()
        {
            // A device picked earlier can be unplugged later; checking IsConnected sends the
            // player back to the selector rather than handing out a dead device.
            return mStorageDevice == null || (mStorageDevice != null && !mStorageDevice.IsConnected);
        }

        #endregion

        #region XBOX SPECIFIC -- To be ignored on PC

        /// <summary>
        /// Will wait for a suitable save device to be selected.  If one already exists the ready-to-save
        /// event is triggered right away, otherwise the device selector is shown to the player
        /// </summary>
        /// <param name="forPlayer"></param>
        public override void BeginSaveData(PlayerIndex forPlayer)
        {
            // Do we already have a saved storage device that was chosen earlier?
            // NOTE: this device must persist throughout the game!
            if (!NeedsNewStorageDevice())
            {
                TriggerReadyToSaveEvent();
                return;
            }

            // The selector is only opened when the Guide is hidden and no earlier request is still
            // pending, so repeated calls while the dialog is up are ignored instead of opening a
            // second selector.
            if (!Guide.IsVisible && !mIsBusy)
            {
                mIsBusy = true;
                // The old device is cleared before the dialog opens, so a cancelled selection
                // leaves the manager needing a new device.
                mStorageDevice = null;
                mAsyncResult = StorageDevice.BeginShowSelector(forPlayer, StorageDeviceSelectedForSaveCallback, null);
            }
        }

        /// <summary>
        /// Will wait for a suitable load device to be selected.  If one already exists the ready-to-load
        /// event is triggered right away, otherwise the device selector is shown to the player
        /// </summary>
        /// <param name="forPlayer"></param>
        public override void BeginLoadData(PlayerIndex forPlayer)
        {
            // Do we already have a saved storage device that was chosen earlier?
            // NOTE: this device must persist until out of the game!
            if (!NeedsNewStorageDevice())
            {
                TriggerReadyToLoadEvent();
                return;
            }

            if (!Guide.IsVisible && !mIsBusy)
            {
                mIsBusy = true;
                mStorageDevice = null;
                mAsyncResult = StorageDevice.BeginShowSelector(forPlayer, StorageDeviceSelectedForLoadCallback, null);
            }
        }

        /// <summary>
        /// Called when dialog for save selector returns
        /// </summary>
        /// <param name="result"></param>
        private void StorageDeviceSelectedForSaveCallback(IAsyncResult result)
        {
            // Runs when the selector closes; the result is null if the player cancelled, and then
            // no ready event fires and the next request asks again.
            mStorageDevice = StorageDevice.EndShowSelector(result);

            // Did we choose a device for saving?
            if (mStorageDevice != null && mStorageDevice.IsConnected)
            {
                TriggerReadyToSaveEvent();
            }

            // The busy flag is cleared whatever the outcome, so a cancelled or failed selection
            // never blocks later requests.
            mIsBusy = false;
        }

        /// <summary>
        /// Called when storage device selector for loading returns
        /// </summary>
        /// <param name="result"></param>
        private void StorageDeviceSelectedForLoadCallback(IAsyncResult result)
        {
            // Same flow as the save callback, but fires the ready-to-load event instead.
            mStorageDevice = StorageDevice.EndShowSelector(result);

            // Did we choose a device for loading
            if (mStorageDevice != null && mStorageDevice.IsConnected)
            {
                TriggerReadyToLoadEvent();
            }

            mIsBusy = false;
        }

        #endregion
    }
}
