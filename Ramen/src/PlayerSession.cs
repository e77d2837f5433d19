/*
 * Holds one controller slot's state: its VirtualController, MissionControl, bound PlayerEntity,
 * selected world and save data. The constructor sets the default user name, derives the save file
 * name from it and maps the default buttons. LoadFromDisk and SaveToDisk read and write the save
 * data through the user's isolated storage, opening and closing the store on each call. Update
 * only polls the controller.
 */
using Manticore;
using Microsoft.Xna.Framework;
using System.IO.IsolatedStorage;
using Ramen.Objects;

namespace Ramen
{
	public class PlayerSession
	{
		private const string DefaultPlayerName = "Guest";
		private VirtualController mController;
		private PlayerIndex mPlayerIndex;
		private string mLoggedInUser;
		private PlayerEntity mPlayer;
		private MissionControl mMissionControl;

		private string mPlayerSaveFileName;
		private PlayerSaveData mPlayerSaveData;

		private WorldInfo mSelectedWorldInfo;

		public PlayerSession(PlayerIndex playerIndex, DataManager dataMgr)
		{
			mPlayerIndex = playerIndex;
			mLoggedInUser = DefaultPlayerName;
			mController = new VirtualController(playerIndex);
			mMissionControl = new MissionControl();
			mPlayer = null;

			// mLoggedInUser is only assigned just above, so the file name is always the default
			// name plus ".sav", giving "Guest.sav".
			mPlayerSaveFileName = mLoggedInUser + ".sav";
			// Until LoadFromDisk runs, PlayerSaveData holds this freshly constructed object.
			mPlayerSaveData = new PlayerSaveData();

			SetupDefaultControls();
		}

		public void Dispose()
		{
		}

		public void BindPlayerEntity(PlayerEntity entity)
		{
			mPlayer = entity;
		}

		#region Data Control

		private void LoadDataHandler()
		{
			// The using block disposes the store when each load finishes, whichever branch ran.
			using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (isf.FileExists(mPlayerSaveFileName))
				{
					mPlayerSaveData = PlayerSaveData.LoadFromStorage<PlayerSaveData>(mPlayerSaveFileName, isf);
					// If the stored file exists but loading returns null, fresh initialized data
					// is used in memory; unlike the missing-file case, it is not written back
					// here.
					if (mPlayerSaveData == null)
					{
						mPlayerSaveData = new PlayerSaveData();
						mPlayerSaveData.Initialize();
					}
				}
				else
				{
					mPlayerSaveData = new PlayerSaveData();
					mPlayerSaveData.Initialize();
					// The first run writes the default file, so the next load takes the
					// existing-file branch.
					mPlayerSaveData.SaveToStorage<PlayerSaveData>(mPlayerSaveFileName, isf);
				}
			}
		}

		private void SaveDataHandler()
		{
			using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
			{
				mPlayerSaveData.SaveToStorage<PlayerSaveData>(mPlayerSaveFileName, isf);
			}
		}

		#endregion

		public void LoadFromDisk()
		{
			LoadDataHandler();
		}

		public void SaveToDisk()
		{
			SaveDataHandler();
		}

		public void SetupDefaultControls()
		{
			// The game's legend: A sneaks, B acts (uses), X crawls, Y stomps; Start toggles the
			// pause menu. Each value is one of PlayerEntity's distinct action values.
			mController.SetMapping(VirtualController.Key.A, PlayerEntity.Action_Sneak);
			mController.SetMapping(VirtualController.Key.X, PlayerEntity.Action_Crouch);
			mController.SetMapping(VirtualController.Key.Y, PlayerEntity.Action_Stomp);
			mController.SetMapping(VirtualController.Key.B, PlayerEntity.Action_Use);
			mController.SetMapping(VirtualController.Key.Start, PlayerEntity.Action_ToggleMenu);
		}

		public void Update()
		{
			mController.Update();
		}

		#region Members

		public PlayerIndex PlayerIndex
		{
			get { return mPlayerIndex; }
		}

		public PlayerEntity Player
		{
			get { return mPlayer; }
			// Setting Player has the same effect as BindPlayerEntity.
			set { mPlayer = value; }
		}

		public VirtualController Controller
		{
			get { return mController; }
		}

		public string PlayerName
		{
			get { return mLoggedInUser; }
		}

		public MissionControl Mission
		{
			get { return mMissionControl; }
		}

		public PlayerSaveData PlayerSaveData
		{
			get { return mPlayerSaveData; }
			set { mPlayerSaveData = value; }
		}

		public WorldInfo SelectedWorldInfo
		{
			get { return mSelectedWorldInfo; }
			set { mSelectedWorldInfo = value; }
		}
		#endregion
	}
}
