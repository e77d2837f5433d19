using CoreData2D;

namespace Manticore
{
	/// <summary>
	/// The EIDManager is a singleton class used to track entity IDs at runtime.
	/// </summary>
	public class EIDManager
	{
		// The following constant is for safety. Absolutely no entity ID should EVER be this id 
		public const uint NullID = 0U;

		// Access to the single instance
		public static EIDManager Instance()
		{
			// The one instance is created when the class is first used, so IDs are shared across
			// the whole process.
			return EIDManager.IdManager;
		}

		// Generally, there is no reason anyone should construct another instance
		private EIDManager()
		{
			// Starting off at 1 to avoid ever hitting 0 and confusing it with the NullId
			mNextId = 1U;
		}

		public uint GetNextId()
		{
			// uint.MaxValue is never handed out, so the counter never wraps back to NullID.
			if ( mNextId == uint.MaxValue )
				throw new NPException( "We've seem to have run out of Entity IDs" );

			// Returns the current value and then increments it: the first call gives 1 and the
			// next call gives 2.
			return mNextId++;
		}

		// Resets the ID manager. Generally this is done only at state transition when
		// the game is fully exiting, which should destroy all entities previously created with 
		// EIDManager.
		public void Reset()
		{
			// IDs handed out before a reset will be issued again, so entities still holding them
			// would share IDs.
			mNextId = 1U;
		}

		// This function has been requested to allow external serialization routines
		// the ability to see what the upper bounds on IDs will look like
		public uint PeekNextId()
		{
			// This is the next ID to be issued; it has not been given out yet.
			return mNextId;
		}

		private uint mNextId;

		private static EIDManager IdManager = new EIDManager();
	}
}
