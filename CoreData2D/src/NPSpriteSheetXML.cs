/*
 * Serializes a sprite sheet description, its cell width and height plus its list of animation
 * descriptions, to and from an XML file whose root element is SpriteSheet. Save first truncates
 * per-frame coordinates to whole numbers and then writes the file; Load reads one back and returns
 * null on any failure. Animations can be looked up by exact name or by index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace CoreData2D
{
	/// <summary>
	/// A serializable class containing a list of all animations in a 
	/// SpriteSheet.  Can be serialized to/from XML format.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("SpriteSheet", IsNullable = false)]
	public class NPSpriteSheetXML
	{
		private int mWidth;
		private int mHeight;
		private List<NPAnimationInfoXML> mAnimations;

		public NPSpriteSheetXML()
		{
			mWidth = mHeight = 0;
			mAnimations = new List<NPAnimationInfoXML>();
		}

		public void Save( string spritesheetFilename )
		{
			XmlSerializer serializer = new XmlSerializer( typeof( NPSpriteSheetXML ) );
			TextWriter writer = new StreamWriter( spritesheetFilename );
			// Truncate everything down to boundaries first
			foreach( NPAnimationInfoXML info in mAnimations )
			{
				// Assumes each per-frame list holds at least Frames entries, as
				// NPAnimationInfoXML.TruncateOrPadStubData ensures; a shorter list throws
				// ArgumentOutOfRangeException here.
				for( int i = 0; i < info.Frames; i++ )
				{
					info.CollisionBoxes[i].TruncateToIntBoundaries();
					info.AttackBoxes[i].TruncateToIntBoundaries();
					info.HitBoxes[i].TruncateToIntBoundaries();
					info.HotSpots[i].TruncateToIntBoundaries();
					info.CenterPoints[i].TruncateToIntBoundaries();
				}
			}
			serializer.Serialize( writer, this );
			writer.Close();
		}

		public static NPSpriteSheetXML Load( string spritesheetFilename )
		{
			TextReader reader = null;
			try
			{
				XmlSerializer serializer = new XmlSerializer( typeof( NPSpriteSheetXML ) );
				reader = new StreamReader( spritesheetFilename );
				// The reader rejects DTDs and resolves no external resources, so the file is
				// parsed as plain XML only.
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using( XmlReader xmlReader = XmlReader.Create( reader, settings ) )
				{
					return (NPSpriteSheetXML)serializer.Deserialize( xmlReader );
				}
			}
			catch( Exception )
			{ // We really don't care what went wrong :)
				// Any failure, from a missing file to malformed XML or a mismatched layout, comes
				// back as null, so callers must check the result.
				return null;
			}
			finally
			{
				// Closes the StreamReader on both the success and failure paths.
				if( reader != null )
				{
					reader.Close();
				}
			}
		}

		public void AddAnimation( NPAnimationInfoXML descriptor )
		{
			mAnimations.Add( descriptor );
		}

		public void RemoveAnimation( int index )
		{
			mAnimations.RemoveAt( index );
		}

		#region Properties
		[System.Xml.Serialization.XmlAttributeAttribute("CellWidth")]
		public int CellWidth
		{
			set { mWidth = value; }
			get { return mWidth; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute("CellHeight")]
		public int CellHeight
		{
			set { mHeight = value; }
			get { return mHeight; }
		}

		[System.Xml.Serialization.XmlArrayItemAttribute( 
			"Animation", typeof(NPAnimationInfoXML) )]
        [System.Xml.Serialization.XmlArrayAttribute("Animations")]
		public List<NPAnimationInfoXML> Animations
		{
			set { mAnimations = value; }
			get { return mAnimations; }
		}

		[System.Xml.Serialization.XmlIgnoreAttribute]
		public NPAnimationInfoXML this[string refName]
		{
			get
			{
				foreach( NPAnimationInfoXML animInfo in mAnimations )
				{
					// string.Equals here is ordinal and case-sensitive, unlike
					// NPAnimationListXML.Find.
					if( animInfo.Name.Equals( refName ) )
					{
						return animInfo;
					}
				}
				return null;
			}
		}

		[System.Xml.Serialization.XmlIgnoreAttribute]
		public NPAnimationInfoXML this[int index]
		{
			get
			{
				// Out-of-range indices return null, whereas RemoveAnimation with such an index
				// throws.
				if( index < 0 || index >= mAnimations.Count ) { return null; }
				return mAnimations[index];
			}
		}
		#endregion
	} // End of NPSpriteSheetXML class
} // End of CoreData2D namespace
