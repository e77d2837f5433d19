/*
 * Maps one player's physical gamepad buttons onto integer game actions and tracks whether each
 * action is currently held. SetMapping and RemoveMapping keep two dictionaries in step: key to
 * action, and action to pressed state. Update polls the pad through InputState and rewrites the
 * state of every mapped action, which IsActionPressed then reads.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace Manticore
{
	public class VirtualController
	{
		public enum Key
		{
			LeftAnalogPress,
			RightAnalogPress,
			Back,
			Start,
			A,
			B,
			X,
			Y,
			LB,
			LT,
			RB,
			RT,
			DPAD_Down,
			DPAD_Up,
			DPAD_Left,
			DPAD_Right
		}

		/// <summary>
		/// Each key maps to one action and each action has one pressed entry, so the two
		/// dictionaries stay one to one.
		/// </summary>
		Dictionary<Key, int>	mActionMap		= null;
		Dictionary<int, bool>	mButtonState	= null;
		InputState				mState			= null;
		PlayerIndex				mPlayer			= PlayerIndex.One;

		public VirtualController( PlayerIndex player )	
		{							
			mPlayer = player;							
			mState = new InputState( mPlayer );				
			mActionMap = new Dictionary<Key, int>();		
			mButtonState = new Dictionary<int, bool>();	
		}

		//////////////////////////////////////////////////////////////////////
		// Map physical keys to virtual keys
		//////////////////////////////////////////////////////////////////////
		public void SetMapping( Key key, int action )
		{
			// Remove the key mapping if it's already there
			RemoveMapping( key );

			// Add the key mapping witht the new action
			mActionMap.Add( key, action );
			// Dictionary.Add throws if another key is already bound to this action, so an action
			// can belong to only one key at a time. Remapping the same key works because
			// RemoveMapping ran first.
			mButtonState.Add( action, false );
		}
		//////////////////////////////////////////////////////////////////////
		// Removes the mapping of a given key
		//////////////////////////////////////////////////////////////////////
		public void RemoveMapping( Key key )
		{
			if ( mActionMap.ContainsKey( key ) )
			{
				// The action's pressed state is dropped along with the key, so IsActionPressed
				// reports false for that action afterwards.
				if ( mButtonState.ContainsKey( mActionMap[key] ) )
					mButtonState.Remove( mActionMap[key] );
				mActionMap.Remove( key );
			}
		}
														
		public bool IsActionPressed( int action )					
		{																
			// Unknown or unmapped actions read as not pressed rather than throwing.
			return mButtonState.ContainsKey( action ) &&					
					mButtonState[action];							
		}								
		public void Update()
		{
			// When the pad is not connected, nothing is polled, so every action keeps its state
			// from the last connected update.
			if ( GamePad.GetState( mPlayer ).IsConnected )
			{
				mState.Update();
				UpdateButtonState();
			}
		}

		private void UpdateButtonState()
		{
			foreach ( KeyValuePair<Key, int> action in mActionMap )
			{
				bool val = false;
				switch ( action.Key )
				{
					case Key.LeftAnalogPress:
						val = mState.Current.Buttons.LeftStick == ButtonState.Pressed;
						break;
					case Key.RightAnalogPress:
						val = mState.Current.Buttons.RightStick == ButtonState.Pressed;
						break;
					case Key.Back:
						val = mState.Current.Buttons.Back == ButtonState.Pressed;
						break;
					case Key.Start:
						val = mState.Current.Buttons.Start == ButtonState.Pressed;
						break;
					case Key.DPAD_Left:
						val = mState.Current.DPad.Left == ButtonState.Pressed;
						break;
					case Key.DPAD_Right:
						val = mState.Current.DPad.Right == ButtonState.Pressed;
						break;
					case Key.DPAD_Up:
						val = mState.Current.DPad.Up == ButtonState.Pressed;
						break;
					case Key.DPAD_Down:
						val = mState.Current.DPad.Down == ButtonState.Pressed;
						break;
					case Key.A:
						val = mState.Current.Buttons.A == ButtonState.Pressed;
						break;
					case Key.B:
						val = mState.Current.Buttons.B == ButtonState.Pressed;
						break;
					case Key.X:
						val = mState.Current.Buttons.X == ButtonState.Pressed;
						break;
					case Key.Y:
						val = mState.Current.Buttons.Y == ButtonState.Pressed;
						break;
					case Key.LB:
						val = mState.Current.Buttons.LeftShoulder == ButtonState.Pressed;
						break;
					case Key.RB:
						val = mState.Current.Buttons.RightShoulder == ButtonState.Pressed;
						break;
					case Key.LT:
						// Any nonzero trigger value counts as pressed, so even a slight pull sets
						// LT or RT.
						val = mState.Current.Triggers.Left != 0;
						break;
					case Key.RT:
						val = mState.Current.Triggers.Right != 0;
						break;
					default:
						continue;
				}

				// Indexing by action overwrites the entry created in SetMapping, so no new entries
				// appear here.
				mButtonState[action.Value] = val;
			}
		}

		public InputState State
		{
			get { return mState; }
		}

		public PlayerIndex Player
		{
			get { return mPlayer; }
		}
	}
}
