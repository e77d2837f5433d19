/*
 * Carries a Boxagon2D's base vertices and position as XmlVector2 values so XmlSerializer can write
 * and read them, and turns them back into a Boxagon2D on demand. The IsStub flag marks a wrapper
 * that holds no real shape: the default constructor sets it, the other two constructors clear it,
 * and NPAnimation skips stub entries when it builds per-frame boxes.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace CoreData2D
{
	public class Boxagon2DXMLWrapper
	{
		private List<XmlVector2> mVerts;
		private XmlVector2 mPosition;
		private bool mIsStub;

		public Boxagon2DXMLWrapper()
		{
			mVerts = new List<XmlVector2>();
			mPosition = new XmlVector2( Vector2.Zero );
			mIsStub = true;
		}

		/// <summary>
		/// Chains to the default constructor so the vertex list exists, then clears the stub flag
		/// and copies each base vertex into a new XmlVector2.
		/// </summary>
		public Boxagon2DXMLWrapper( Boxagon2D boxagon ) : this()
		{
			mIsStub = false;
			foreach( Vector2 v in boxagon.BaseVertices )
			{
				mVerts.Add( new XmlVector2( v ) );
			}
			mPosition = new XmlVector2( boxagon.Position );
		}

		public Boxagon2DXMLWrapper( XmlVector2[] vertices ) : this()
		{
			mIsStub = false;
			// AddRange stores the caller's XmlVector2 objects themselves, so later edits through
			// either side reach the same vertices.
			mVerts.AddRange( vertices );
			mPosition = new XmlVector2( Vector2.Zero );
		}

		public void TruncateToIntBoundaries()
		{
			foreach( XmlVector2 v in mVerts )
			{
				v.TruncateToIntBoundaries();
			}
			// The int cast drops the fraction toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
			mPosition.X = (int)mPosition.X;
			mPosition.Y = (int)mPosition.Y;
		}

		public Boxagon2D ConvertToBoxagon()
		{
			List<Vector2> list = new List<Vector2>();
			foreach( XmlVector2 xv in mVerts )
			{
				list.Add( xv.ConvertToVector2() );
			}
			Boxagon2D returnVal = new Boxagon2D( list.ToArray() );
			returnVal.Position = mPosition.ConvertToVector2();
			return returnVal;
		}

		public Boxagon2DXMLWrapper Clone()
		{
			// Builds new XmlVector2 objects for every vertex and for the position, so the copy
			// shares no mutable objects with this wrapper.
			Boxagon2DXMLWrapper returnVal = new Boxagon2DXMLWrapper();
			foreach( XmlVector2 inputV in Vertices )
			{
				XmlVector2 newV = new XmlVector2( inputV.X, inputV.Y );
				returnVal.Vertices.Add( newV );
			}
			returnVal.Position = new XmlVector2( Position.X, Position.Y );
			returnVal.IsStub = IsStub;
			return returnVal;
		}

		/// <summary>
		/// Moves only the vertices; Position keeps its value.
		/// </summary>
		public void Offset( float dx, float dy )
		{
			foreach( XmlVector2 v in mVerts )
			{
				v.X += dx;
				v.Y += dy;
			}
		}

		#region Properties
		[System.Xml.Serialization.XmlElementAttribute( "Position", typeof( XmlVector2 ) )]
		public XmlVector2 Position
		{
			set { mPosition = value; }
			get { return mPosition; }
		}

		[System.Xml.Serialization.XmlArrayItemAttribute( "Vertex", typeof( XmlVector2 ) )]
		[System.Xml.Serialization.XmlArrayAttribute( "Vertices" )]
		public List<XmlVector2> Vertices
		{
			set { mVerts = value; }
			get { return mVerts; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute( "IsStub" )]
		public bool IsStub
		{
			set { mIsStub = value; }
			get { return mIsStub; }
		}
		#endregion
	} // End of Boxagon2DWrapper class
} // End of CoreData2D namespace
