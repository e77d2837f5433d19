/*
 * Short-lived game object that expires once its time to live, in milliseconds, has passed since
 * its spawn time. Update sets the deletion mark when it expires. ResetParticle clears the timing,
 * rotation, movement and mark so the object can be used again. Each instance gets a unique
 * generated name from a shared static counter.
 */
using Microsoft.Xna.Framework;
using Manticore;
using Manticore.Objects;
using Manticore.Level;
using Manticore.Physics;
using Manticore.Graphics;

namespace Ramen.Objects
{
    public class Particle : GameObject
    {
        public enum RenderMode
        {
            Normal = 0,
            FadeIn,
            FadeOut
        }		

        /// <summary>
        /// The counter is incremented before use, so names run "_Px1", "_Px2" and so on.
        /// </summary>
        private static string GetNextParticleName()
        {
            mParticleNameCounter++;
            return "_Px" + mParticleNameCounter.ToString();
        }

        protected int mTTL;
        protected double mSpawnTime;

        protected RenderMode mMode;

        static private uint mParticleNameCounter;
        public Particle() :
            base(GetNextParticleName())
        {
            mTargetRenderLayer = DisplayList.Layer.MainPlus;
        }

        public override void Initialize(EntityStubXML xmlData)
        {
            base.Initialize(xmlData);
            // ResetParticle calls Stop on this object, so Initialize must run before any reset.
            mMovePhysics = new MovementPhysics(this);
        }

        /// <summary>
        /// Clearing mMarkedForDeletion lets an expired particle be brought back. The caller must
        /// then set SpawnTime and TTL again.
        /// </summary>
        public virtual void ResetParticle()
        {
            mTTL = 0;
            mSpawnTime = 0;
            mRotationSpeed = 0;
            mMode = RenderMode.Normal;
            mMovePhysics.Stop();           
            mMarkedForDeletion = false;
        }

        static Particle()
        {
            mParticleNameCounter = 0;
        }
      
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (IsExpired(gameTime))
            {
                mMarkedForDeletion = true;
            }
        }

        /// <summary>
        /// A marked particle is always expired. Example: SpawnTime 1000 and TTL 500 expire at 1500
        /// ms of total game time. A TTL of 0 expires on the first check.
        /// </summary>
        public bool IsExpired(GameTime gameTime)
        {
            if(!mMarkedForDeletion)
                return (gameTime.TotalGameTime.TotalMilliseconds - mSpawnTime) >= mTTL;
            return true;
        }
        
        public int TTL
        {
            get {return mTTL;}
            set { mTTL = value; }
        }

        public double SpawnTime
        {
            get { return mSpawnTime; }
            set { mSpawnTime = value; }
        }
    }

}
