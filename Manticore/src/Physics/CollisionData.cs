using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CoreData2D;
using Manticore.Objects;

namespace Manticore.Physics
{ 
    /// <summary>
    /// The collision response data attached to one entity, saying how it reacts when hit by an
    /// attack.
    /// </summary>
    public class CollisionData
    {
        /// <summary>
        /// Flags that signify the type of collision that occured upon this entity
        /// </summary>
        public enum CollisionFlags : uint
        {
            /// <summary>
            /// Regular movement prevention collision
            /// </summary>
            Normal = 0x1,

            /// <summary>
            /// Attack Collision
            /// </summary>
            Attack = 0x2
        }

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public CollisionData()
        {
            mAttackResponseInfo = new ResponseInfo();
        }

        /// <summary>
        /// Overloaded constructor so we can create a CollisionData obj with a knowledge of its host entity.
        /// </summary>
        /// <param name="source"></param>
        public CollisionData(EntityHandle source)
        {
            mSource = source;
            mAttackResponseInfo = new ResponseInfo();
        }
        #endregion

        #region Clone Function

        /// <summary>
        /// In effect returns a fresh CollisionData with its 
        /// protected colliding objects.
        /// </summary>
        /// <returns></returns>
        public virtual CollisionData Clone()
        {
            // The response info is deep-copied so the clone can change its force without touching
            // the original; the source handle is shared.
            return new CollisionData(mSource) { mAttackResponseInfo = this.mAttackResponseInfo.Clone() };
        }

        /// <summary>
        /// Will update those responses that are set in the 'collisionsToUpdate' variable.
        /// </summary>
        /// <param name="collisionsToUpdate"></param>
        /// <param name="force"></param>
        /// <param name="rotationSpeed"></param>
        public void UpdateResponses(CollisionFlags collisionsToUpdate, Vector2 force, float rotationSpeed)
        {
            // Only the Attack bit does anything here; a Normal flag by itself changes nothing.
            if ((collisionsToUpdate & CollisionFlags.Attack) != 0)
            {
                mAttackResponseInfo.Force = force;
                mAttackResponseInfo.RotationalSpeed = rotationSpeed;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The source of the collision, if exists
        /// </summary>
        public BaseEntity SourceEntity
        {
            get
            {
                // Returns null once the source entity is gone, instead of returning a stale
                // entity.
                if (mSource.EntityExists)
                {
                    return mSource.GetEntity();
                }

                return null;
            }
            set
            {
                if (value != null)
                {
                    // The entity is stored as a handle, not a reference, so later reads go through
                    // EntityExists.
                    mSource = value.Handle;
                }
                else
                {
                    mSource = EntityHandle.Empty;
                }
            }
        }

        /// <summary>
        /// If the entity this is attached to was hit by an attack,
        /// these are the responses
        /// </summary>
        public ResponseInfo AttackResponse
        {
            get { return mAttackResponseInfo; }
            set { mAttackResponseInfo = value; }
        }

        #endregion

        #region Protected Data Members

        /// <summary>
        /// The entity this collision data belongs to
        /// </summary>
        protected EntityHandle mSource;

        /// <summary>
        /// Response data used when hit by an attack
        /// </summary>
        protected ResponseInfo mAttackResponseInfo;

        #endregion
    }

    /// <summary>
    /// Small data container that just holds the response data that we need for collisions
    /// </summary>
    public class ResponseInfo
    {
        /// <summary>
        /// Force is a Vector2 field, so setting its components changes this object's own copy in
        /// place.
        /// </summary>
        public void UpdateBasicInfo(Vector2 newForce, float rotSpeed)
        {
            Force.X = newForce.X;
            Force.Y = newForce.Y;
            RotationalSpeed = rotSpeed;
        }

        /// <summary>
        /// Instantiates a duplicate of this ResponseInfo
        /// </summary>
        /// <returns></returns>
        public ResponseInfo Clone()
        {
            // Every field is copied. Vector2 and the enum are value types, so the copy shares
            // nothing with the original.
            ResponseInfo cloned = new ResponseInfo();
            cloned.Force.X = this.Force.X;
            cloned.Force.Y = this.Force.Y;
            cloned.RotationalSpeed = this.RotationalSpeed;
            cloned.CollisionType = this.CollisionType;

            return cloned;
        }

        #region Public Data

        public Vector2 Force;
        public float RotationalSpeed;
        public CollisionData.CollisionFlags CollisionType;

        #endregion
    }
}
