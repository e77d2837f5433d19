/*
 * Keeps two successive snapshots of one player's gamepad so callers can ask whether a button
 * changed state between the last two Update calls, not just whether it is down. Update must run
 * once per frame. Every Pressed_ and Released_ property compares the previous snapshot with the
 * current one, so each edge reads true for exactly one Update cycle, and reads between Updates
 * give the same answer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Manticore
{
	public class InputState
	{
		/// <summary>
		/// Snapshot from the Update before the latest one; until the first Update it holds the
		/// default-constructed state.
		/// </summary>
		GamePadState mLastGamePadState;
		GamePadState mCurrentGamePadState;
		PlayerIndex mPlayer;
		public InputState(PlayerIndex player)
		{
			mPlayer = player;
		}


		/// <summary>
		/// Seeds the current snapshot so the first Update copies a real reading into the previous
		/// one; a button already held at startup then reads as held in both snapshots and raises no
		/// Pressed_ edge.
		/// </summary>
		public void Initalize()
		{
			mCurrentGamePadState = GamePad.GetState(mPlayer);
		}
		
		public void Update()
		{
			// The copy must come before the new read: swapping these two lines would make both
			// snapshots equal, and no edge property could ever return true.
			mLastGamePadState = mCurrentGamePadState;
			mCurrentGamePadState = GamePad.GetState(mPlayer);
		}

		/// <summary>
		/// Raw current state, for sticks, triggers or held-button checks that need no edge.
		/// </summary>
		public GamePadState Current { get { return mCurrentGamePadState; } }

		/// <summary>
		/// True only on the Update where A goes from not pressed to pressed. Example: previous
		/// Released and current Pressed gives true; if A is still held at the next Update, previous
		/// is now Pressed and the result drops to false.
		/// </summary>
		public bool Pressed_A
		{
			get { return ( (mLastGamePadState.Buttons.A != ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.A == ButtonState.Pressed) ); }
		}
		public bool Pressed_B { 
			get { return ( (mLastGamePadState.Buttons.B != ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.B == ButtonState.Pressed) ); }
		}
		public bool Pressed_X { 
			get { return ( (mLastGamePadState.Buttons.X != ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.X == ButtonState.Pressed) ); }
		}
		public bool Pressed_Y { 
			get { return ( (mLastGamePadState.Buttons.Y != ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.Y == ButtonState.Pressed) ); }
		}
		public bool Pressed_LB { 
			// Tests == Released where A to Y test != Pressed; ButtonState has only Pressed and
			// Released, so both forms give the same result.
			get { return ( (mLastGamePadState.Buttons.LeftShoulder == ButtonState.Released) &&
						 (mCurrentGamePadState.Buttons.LeftShoulder == ButtonState.Pressed) ); }
		}
		public bool Pressed_RB { 
			get { return ( (mLastGamePadState.Buttons.RightShoulder == ButtonState.Released) &&
						 (mCurrentGamePadState.Buttons.RightShoulder == ButtonState.Pressed) ); }
		}
		public bool Pressed_DPadLeft { 
			get { return ( (mLastGamePadState.DPad.Left == ButtonState.Released) &&
						 (mCurrentGamePadState.DPad.Left == ButtonState.Pressed) ); }
		}
		public bool Pressed_DPadRight { 
			get { return ( (mLastGamePadState.DPad.Right == ButtonState.Released) &&
						 (mCurrentGamePadState.DPad.Right == ButtonState.Pressed) ); }
		}
		public bool Pressed_DPadUp { 
			get { return ( (mLastGamePadState.DPad.Up == ButtonState.Released) &&
						 (mCurrentGamePadState.DPad.Up == ButtonState.Pressed) ); }
		}
		public bool Pressed_DPadDown { 
			get { return ( (mLastGamePadState.DPad.Down == ButtonState.Released) &&
						 (mCurrentGamePadState.DPad.Down == ButtonState.Pressed) ); }
		}
		public bool Pressed_LStick { 
			get { return ( (mLastGamePadState.Buttons.LeftStick == ButtonState.Released) &&
						 (mCurrentGamePadState.Buttons.LeftStick == ButtonState.Pressed) ); }
		}
		public bool Pressed_RStick { 
			get { return ( (mLastGamePadState.Buttons.RightStick == ButtonState.Released) &&
						 (mCurrentGamePadState.Buttons.RightStick == ButtonState.Pressed) ); }
		}
		
		/// <summary>
		/// Mirror of Pressed_A: true only on the Update where A goes from pressed to not pressed,
		/// for example previous Pressed and current Released.
		/// </summary>
		public bool Released_A
		{
			get { return ( (mLastGamePadState.Buttons.A == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.A != ButtonState.Pressed) ); }
		}
		public bool Released_B { 
			get { return ( (mLastGamePadState.Buttons.B == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.B != ButtonState.Pressed) ); }
		}
		public bool Released_X { 
			get { return ( (mLastGamePadState.Buttons.X == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.X != ButtonState.Pressed) ); }
		}
		public bool Released_Y { 
			get { return ( (mLastGamePadState.Buttons.Y == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.Y != ButtonState.Pressed) ); }
		}
		public bool Released_LB { 
			get { return ( (mLastGamePadState.Buttons.LeftShoulder == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.LeftShoulder != ButtonState.Pressed) ); }
		}
		public bool Released_RB { 
			get { return ( (mLastGamePadState.Buttons.RightShoulder == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.RightShoulder != ButtonState.Pressed) ); }
		}
		public bool Released_DPadLeft { 
			get { return ( (mLastGamePadState.DPad.Left == ButtonState.Pressed) &&
						 (mCurrentGamePadState.DPad.Left != ButtonState.Pressed) ); }
		}
		public bool Released_DPadRight { 
			get { return ( (mLastGamePadState.DPad.Right == ButtonState.Pressed) &&
						 (mCurrentGamePadState.DPad.Right != ButtonState.Pressed) ); }
		}
		public bool Released_DPadUp { 
			get { return ( (mLastGamePadState.DPad.Up == ButtonState.Pressed) &&
						 (mCurrentGamePadState.DPad.Up != ButtonState.Pressed) ); }
		}
		public bool Released_DPadDown { 
			get { return ( (mLastGamePadState.DPad.Down == ButtonState.Pressed) &&
						 (mCurrentGamePadState.DPad.Down != ButtonState.Pressed) ); }
		}
		public bool Released_LStick { 
			get { return ( (mLastGamePadState.Buttons.LeftStick == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.LeftStick != ButtonState.Pressed) ); }
		}
		public bool Released_RStick { 
			get { return ( (mLastGamePadState.Buttons.RightStick == ButtonState.Pressed) &&
						 (mCurrentGamePadState.Buttons.RightStick != ButtonState.Pressed) ); }
		}

	}
}
