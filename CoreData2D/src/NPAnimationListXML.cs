/*
 * Keeps a list of animation references keyed by AnimationName, matched ignoring case under the
 * current culture. Add refuses an entry whose name already matches, Find returns the first match
 * or null, and Clone builds a new list of copied references through Add.
 */
using System;
using System.Collections.Generic;

namespace CoreData2D
{
	public class NPAnimationListXML
	{
		private List<SpriteAnimReferenceXML> mAnimationRefs;

		public NPAnimationListXML()
		{
			mAnimationRefs = new List<SpriteAnimReferenceXML>();
		}

		public SpriteAnimReferenceXML Find( string animationName )
		{
			foreach( SpriteAnimReferenceXML anim in Animations )
			{
				// anim.AnimationName must be non-null, or this Equals call throws.
				if( anim.AnimationName.Equals( animationName, StringComparison.CurrentCultureIgnoreCase ) )
				{
					return anim;
				}
			}
			return null;
		}

		public bool Add( SpriteAnimReferenceXML anim )
		{
			if( Find( anim.AnimationName ) != null ) { return false; }
			Animations.Add( anim );
			return true;
		}

		/// <summary>
		/// The name check uses Find, but List.Remove compares by reference, so a different object
		/// with a matching name leaves the list unchanged.
		/// </summary>
		public void Remove( SpriteAnimReferenceXML anim )
		{ 
			if( Find( anim.AnimationName ) != null )
			{
				Animations.Remove( anim );
			}
		}

		public void Remove( string animationName )
		{
			SpriteAnimReferenceXML result = Find( animationName );
			if( result != null )
			{
				Remove( result );
			}
		}

		public NPAnimationListXML Clone()
		{
			NPAnimationListXML returnVal = new NPAnimationListXML();
			foreach( SpriteAnimReferenceXML anim in Animations )
			{
				SpriteAnimReferenceXML clone = new SpriteAnimReferenceXML();
				clone.AnimationName = anim.AnimationName;
				clone.ReferenceName = anim.ReferenceName;
				clone.SpriteSheetName = anim.SpriteSheetName;
				returnVal.Add( clone );
			}

			return returnVal;
		}

		#region Properties
		[System.Xml.Serialization.XmlArrayItemAttribute("AnimationPointer",
			typeof(SpriteAnimReferenceXML))]
		[System.Xml.Serialization.XmlArrayAttribute("Animations")]
		public List<SpriteAnimReferenceXML> Animations
		{
			set { mAnimationRefs = value; }
			get { return mAnimationRefs; }
		}
		#endregion
	} // End of NPAnimationListXML class
} // End of CoreData2D namespace
