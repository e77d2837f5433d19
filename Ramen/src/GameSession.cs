using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Ramen.Objects;
using System.IO;
using Manticore;
using Microsoft.Xna.Framework.GamerServices;

namespace Ramen
{
    public class GameSession
    {
        public GameSession()
        {
            mActivePlayers = new Dictionary<PlayerIndex, PlayerSession>();
        }

        /// <summary>
        /// The shared session is built once, by the static constructor, on first use of the type.
        /// Instance() always returns that one object.
        /// </summary>
        static GameSession()
        {
            mActiveSession = new GameSession();
        }

        public static GameSession Instance()
        {
            return mActiveSession;
        }

        public void InitializeNewSession()
        {
            // Resetting the container location to empty makes the content path relative to the
            // working directory.
            mTitleContainerLocation = string.Empty;
            mWorldList = WorldList.Instance();
            string path = Path.Combine(mTitleContainerLocation, @"Content/World/");
            string[] searchResults = Directory.GetFiles(path, "*.worldlist");
            string defaultListPath = Path.Combine(path, "default.worldlist");
            string tutorialListPath = Path.Combine(path, "tutorial.worldlist");
            // Any *.worldlist file counts. If one exists, both default and tutorial are
            // deserialized, even if one of them is missing.
            if (searchResults.Length > 0)
            {
                mTutorialWorldList = WorldList.DeserializeWorldList(tutorialListPath);
                mWorldList = WorldList.DeserializeWorldList(defaultListPath);
            }
            else
            {
                // With no world list on disk, the default list is written out and the tutorial
                // list stays unset.
                mWorldList.SerializeWorldList(defaultListPath);
            }

            // Initialize general save data
            mGeneralSaveDataHandler = new GeneralSaveDataHandler(ManticoreEngine.DataManager);
            mGeneralSaveDataHandler.LoadFromDisk();

            // Clear out all sessions
            ClearPlayers();
        }

        /// <summary>
        /// Returns the existing session for the index, if there is one. Otherwise it creates one
        /// together with a new hero player built from a clone of the "PLAYER_Hero1" template.
        /// </summary>
        public PlayerSession CreatePlayerSession(PlayerIndex index)
        {
            if (!mActivePlayers.ContainsKey(index))
            {
                PlayerSession session = new PlayerSession(index, ManticoreEngine.DataManager);

                mActivePlayers.Add(index, session);

                // Create a Player behind the scenes.
                session.Player = new PlayerEntity("Player_" + index, 0, index);
                session.Player.Initialize(ManticoreEngine.ETL.Find("PLAYER_Hero1").Clone());

                // The first session added becomes the primary. Its creation switches every
                // signed-in gamer's presence to Adventure.
                if (mActivePlayers.Count == 1)
                {
                    mPrimarySession = session;

                    // If we have a Primary player being set for the first time,
                    // refresh all the gamers and lets update their presence.
                    foreach (var gamer in Gamer.SignedInGamers)
                    {
                        gamer.Presence.PresenceMode = GamerPresenceMode.Adventure;
                    }
                }
                
                return session;
            }
            else
            {
                return mActivePlayers[index];
            }
        }
        
        /// <summary>
        /// Adds a player to the session and bind
        /// </summary>
        public void AddPlayer(PlayerEntity entity)
        {
            // In both branches the given entity ends up bound to the session for its player index.
            if (!mActivePlayers.ContainsKey(entity.PlayerIndex))
            {
                // Not found, so we create one
                PlayerSession session = CreatePlayerSession(entity.PlayerIndex);

                session.BindPlayerEntity(entity);
            }
            else
            {
                // Found so we just replace it
                mActivePlayers[entity.PlayerIndex].BindPlayerEntity(entity);
            }
        }

        /// <summary>
        /// The session is disposed before removal. An unknown index is ignored.
        /// </summary>
        public void RemovePlayer(PlayerIndex player)
        {
            if (mActivePlayers.ContainsKey(player))
            {
                PlayerSession removed = mActivePlayers[player];
                removed.Dispose();
                mActivePlayers.Remove(player);

                // Hand the primary role to a remaining session, if any.
                if (mPrimarySession == removed)
                {
                    mPrimarySession = null;
                    foreach (PlayerSession ps in mActivePlayers.Values)
                    {
                        mPrimarySession = ps;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This does not refresh the primary session afterwards. The next CreatePlayerSession
        /// becomes the primary again.
        /// </summary>
        public void ClearPlayers()
        {
            foreach (PlayerSession ps in mActivePlayers.Values)
            {
                ps.Dispose();
            }
            mActivePlayers.Clear();
            mPrimarySession = null;
        }

        public PlayerSession GetSession(PlayerIndex player)
        {
            if (mActivePlayers.ContainsKey(player))
            {
                return mActivePlayers[player];
            }
            return null;
        }

        public PlayerSession GetPrimarySession()
        {
            return mPrimarySession;
        }

        public void Update()
        {
            foreach (KeyValuePair<PlayerIndex, PlayerSession> kvp in mActivePlayers)
            {
                kvp.Value.Update();
            }
        }
      
        public WorldList WorldList
        {
            get { return mWorldList; }
        }

        public WorldList TutorialWorldList
        {
            get { return mTutorialWorldList; }
        }

        public string TitleContainerLocation
        {
            get { return mTitleContainerLocation; }
            set { mTitleContainerLocation = value; }
        }

        public GeneralSaveDataHandler GeneralSaveDataHandler
        {
            get { return mGeneralSaveDataHandler; }
            set { mGeneralSaveDataHandler = value; }
        }

        static GameSession mActiveSession;

        // The World list contains a list of maps to be played to complete a session.
        // Usually this has the notion of a main world list
        WorldList mWorldList;
        // We have a separate world list just for the tutorial.
        WorldList mTutorialWorldList;

        // This is the  mount point for using TitleContainer for content manager.
        string mTitleContainerLocation;

        Dictionary<PlayerIndex, PlayerSession> mActivePlayers;
        PlayerSession mPrimarySession;

        GeneralSaveDataHandler mGeneralSaveDataHandler;
    }
}
