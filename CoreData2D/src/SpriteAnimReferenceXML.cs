/*
 * Holds three XML-attribute strings that tie an animation name to a sprite sheet name and a
 * reference name; NPAnimationListXML copies all three in Clone.
 */
namespace CoreData2D
{
	public class SpriteAnimReferenceXML
	{
		private string mAnimName;
		private string mSpriteSheetName;
		private string mAnimRefName;

		#region Properties

		/// <summary>
		/// Lookup key for NPAnimationListXML.Find and Add, compared ignoring case.
		/// </summary>
		[System.Xml.Serialization.XmlAttributeAttribute("AnimationName")]
		public string AnimationName
		{
			set { mAnimName = value; }
			get { return mAnimName; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute("FromSpriteSheet")]
		public string SpriteSheetName
		{
			set { mSpriteSheetName = value; }
			get { return mSpriteSheetName; }
		}

		[System.Xml.Serialization.XmlAttributeAttribute("UsingRefName")]
		public string ReferenceName
		{
			set { mAnimRefName = value; }
			get { return mAnimRefName; }
		}
		#endregion
	} // End of SpriteAnimReferenceXML class
} // End of CoreData2D namespace
