using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Manticore;

namespace Manticore.Objects
{
    /// <summary>
    /// Base for drawable objects. Update and Draw do nothing here, so subclasses override what they
    /// need.
    /// </summary>
    public class CoreObject
    {
        protected Vector2 mPosition;

        public CoreObject()
        {
        }

        public virtual void Update(GameTime gameTime)
        { }

        /// <summary>
        /// The position to draw at comes from the caller and may differ from Position.
        /// </summary>
        public virtual void Draw(Vector2 position)
        { }

        public Vector2 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        public float X
        {
            get { return mPosition.X; }
            // This writes the field directly; assigning through the Position property would change
            // a copy of the Vector2 struct.
            set { mPosition.X = value; }
        }

        public float Y
        {
            get { return mPosition.Y; }
            set { mPosition.Y = value; }
        }

        /// <summary>
        /// Used for sorting objects in the DisplayList in lieu of rendering layers
        /// </summary>
        public virtual int SortValue
        {
            get { return 0; }
        }
    }

    /// <summary>
    /// SimpleTextureEntity: Inherits CoreObject
    /// 
    /// A basic object that allows for its position to be controlled.
    /// Draws specified custom textures.  EXAMPLE:  for cursors
    /// </summary>
    public class SimpleTextureEntity : CoreObject
    {
        Texture2D mTexture;

        public SimpleTextureEntity()
        {
        }

        public void SetTexture(Texture2D texture)
        {
            mTexture = texture;
        }

        public override void Draw(Vector2 position)
        {
            if (mTexture != null)
            {
                // Nothing is drawn until SetTexture gets a texture; White leaves it untinted.
                ManticoreEngine.Renderer.Sprite.Draw(mTexture, position, Color.White);
            }
        }
    }
}
