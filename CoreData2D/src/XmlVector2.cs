using System.Xml;
using Microsoft.Xna.Framework;

namespace CoreData2D
{
	/// <summary>
	/// A simple Vector2 that can be serialized to and from XML.
	/// This is because some sort of conflict exists within XNA
	/// </summary>
	public class XmlVector2
	{
		private float mX;
		private float mY;
		private bool mIsStub; // When true, values stored are default

		public XmlVector2()
		{ // Null constructor
			// A default instance marks "no data" and its X and Y are 0; code that reads it checks
			// IsStub first.
			mIsStub = true;
		}

		public XmlVector2( float x, float y )
		{
			mX = x;
			mY = y;
			mIsStub = false;
		}

		public XmlVector2( Vector2 vect )
		{
			mX = vect.X;
			mY = vect.Y;
			mIsStub = false;
		}

		public XmlVector2 Clone()
		{
			// The (x, y) constructor clears IsStub, so the flag has to be copied back afterwards.
			XmlVector2 returnVal = new XmlVector2( X, Y );
			returnVal.IsStub = IsStub;

			return returnVal;
		}

		public Vector2 ConvertToVector2()
		{
			return new Vector2( X, Y );
		}

		/// <summary>
		/// Rip out everything after the decimal point.  Useful for pixel calculations
		/// </summary>
		public void TruncateToIntBoundaries()
		{
			// Truncates toward zero, so negative values move up: -2.7 becomes -2.
			mX = (int)mX;
			mY = (int)mY;
		}
		#region Properties
		[System.Xml.Serialization.XmlAttributeAttribute("X")]
		public float X
		{
			set { mX = value; }
			get { return mX; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute( "Y" )]
		public float Y
		{
			set { mY = value; }
			get { return mY; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute( "IsStub" )]
		public bool IsStub
		{
			set { mIsStub = value; }
			get { return mIsStub; }
		}
		#endregion
	} // End of XmlVector2 class
} // End of CoreData2D namespace
