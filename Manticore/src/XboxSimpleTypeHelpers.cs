using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using Microsoft.Xna.Framework.Input;

namespace Manticore
{
	// Port in primitive types that lack an appropriate .TryParse function
	// Add on more structures as needed.
	public class XBoxSimpleTypeHelpers
	{
		public class Int32
		{
			public static bool TryParse( string input, out int value )
			{
				// Stays int.MaxValue on any failure, so callers must check the returned flag
				// rather than the value.
				value = int.MaxValue;
				bool bSuccess = false;

				try
				{
					// Null, malformed and out-of-range input are caught below and reported as
					// false; any other exception still propagates.
					value = int.Parse( input );
					bSuccess = true;
				}
				catch (System.ArgumentNullException)
				{
				}
				catch (System.FormatException)
				{
				}
				catch (System.OverflowException)
				{
				} 

				return bSuccess;
			}

		}
	}
}
