namespace Manticore
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Defines a monitor to check and see if all game controllers have been removed.
    /// If all get disconnected, do not allow the game to continue until one does.
    /// </summary>
    public class ControllerMonitor
    {
        public delegate void ControllerConnectionChangedDelegate(object sender, List<PlayerIndex> changedPlayers);

        public event ControllerConnectionChangedDelegate ControllerDisconnected;

        public event ControllerConnectionChangedDelegate ControllerReconnected;

        // Private

        /// <summary>
        /// A Dictionary containing controller states for each player index.
        /// </summary>
        private Dictionary<PlayerIndex, bool> mConnectionStateTable;

        /// <summary>
        /// A List of controllers that are actively connected
        /// </summary>
        private List<PlayerIndex> mActivelyConnectedControllersList;


        /// <summary>
        /// This is not a running count of disconnected pads. It is reset at every check and then
        /// counts only the monitored pads that are disconnected in that check.
        /// </summary>
        private int mDisconnectedControllers = 0;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ControllerMonitor()
        {
            mConnectionStateTable = new Dictionary<PlayerIndex, bool>();
            mActivelyConnectedControllersList = new List<PlayerIndex>();
            mDisconnectedControllers = 0;
        }

        /// <summary>
        /// Add's a controller based on a given PlayerIndex
        /// </summary>
        /// <param name="playerIndex">A PlayerIndex</param>
        public void AddController(PlayerIndex playerIndex)
        {
            if (!mConnectionStateTable.ContainsKey(playerIndex))
            {
                // A new controller starts out marked as disconnected. If its pad is connected, the
                // next Update raises a reconnect event for it.
                mConnectionStateTable.Add(playerIndex, false);
                mDisconnectedControllers++;
            }
        }

        /// <summary>
        /// Removes a controller from the monitor, also removing it from being
        /// disconnected or reconnected
        /// </summary>
        /// <param name="playerIndex"></param>
        public void RemoveController(PlayerIndex playerIndex)
        {
            if (mConnectionStateTable.ContainsKey(playerIndex))
            {
                // The entry is removed from the table and from the connected list.
                mConnectionStateTable.Remove(playerIndex);
                mActivelyConnectedControllersList.Remove(playerIndex);
            }
        }

        /// <summary>
        /// Adds the entire array of player indexes to the monitor
        /// </summary>
        public void AddAllControllers()
        {
            AddController(PlayerIndex.One);
            AddController(PlayerIndex.Two);
            AddController(PlayerIndex.Three);
            AddController(PlayerIndex.Four);
        }

        /// <summary>
        /// Adds all connected controllers to the monitor.
        /// This should be used instead of AddAllControllers to bypass a disconnected
        /// event on startup.
        /// </summary>
        public void AddAllConnectedControllers()
        {
            GamePadState state = GamePad.GetState(PlayerIndex.One);
            // Only connected pads are added, which avoids a startup event for empty slots. Each
            // one still raises one reconnect event on the first Update.
            if (state.IsConnected) AddController(PlayerIndex.One);

            GamePadState state1 = GamePad.GetState(PlayerIndex.Two);
            if (state1.IsConnected) AddController(PlayerIndex.Two);

            GamePadState state2 = GamePad.GetState(PlayerIndex.Three);
            if (state2.IsConnected) AddController(PlayerIndex.Three);

            GamePadState state3 = GamePad.GetState(PlayerIndex.Four);
            if (state3.IsConnected) AddController(PlayerIndex.Four);
        }

        /// <summary>
        /// Local check function to quietly check the controller connection state 
        /// on the allocated and specified PlayerIndex values, fireing an event
        /// in the case of a connection change.
        /// </summary>
        private void DetectControllerConnectedState()
        {
            List<PlayerIndex> disconnectedControllers = new List<PlayerIndex>(4);
            List<PlayerIndex> reconnectedControllers = new List<PlayerIndex>(4);

            mDisconnectedControllers = 0;


            // By Feeding the table into a temp variable, we can iterate the changes while at the same time
            // modifying the dictionary without deadlocking without having to use locks
            Dictionary<PlayerIndex, bool> controllerConnectionStateTable = new Dictionary<PlayerIndex, bool>(mConnectionStateTable);

            bool prevState = false;
            bool curState = false;

            foreach (KeyValuePair<PlayerIndex, bool> kvp in controllerConnectionStateTable)
            {
                prevState = kvp.Value;
                curState = GamePad.GetState(kvp.Key).IsConnected;
                if (!curState) mDisconnectedControllers++;


                // Each pad falls into one of two cases: it just lost its connection, or it just
                // gained one. A pad whose state has not changed does nothing.
                if (prevState && !curState)
                {
                    mConnectionStateTable[kvp.Key] = curState;
                    mActivelyConnectedControllersList.Remove(kvp.Key);
                    disconnectedControllers.Add(kvp.Key);
                }
                else
                {
                    if (!prevState)
                    {
                        if (curState)
                        {

                            mConnectionStateTable[kvp.Key] = curState;
                            mActivelyConnectedControllersList.Add(kvp.Key);
                            reconnectedControllers.Add(kvp.Key);
                        }
                    }
                }
            }

            // Events fire only after the whole scan, with one list per kind of change. Disconnects
            // are raised before reconnects.
            if (disconnectedControllers.Count > 0)
            {
                if (ControllerDisconnected != null)
                {
                    ControllerDisconnected(this, disconnectedControllers);
                }
            }

            if (reconnectedControllers.Count > 0)
            {
                if (ControllerReconnected != null)
                {
                    ControllerReconnected(this, reconnectedControllers);
                }
            }

        }

        /// <summary>
        /// Runs the update logic for the controller monitor, checking all specified PlayerIndex
        /// keys for connection change events.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            DetectControllerConnectedState();
        }

        public int DisconnectedControllers
        {
            get { return mDisconnectedControllers; }
        }

        public PlayerIndex[] ConnectedControllers
        {
            get { return mActivelyConnectedControllersList.ToArray(); }
        }

        public int ConnectedControllerCount
        {
            get { return mActivelyConnectedControllersList.Count; }
        }
    }
}
