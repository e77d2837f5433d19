using System;
using System.Collections.Generic;
using Manticore;
using Manticore.Objects;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Ramen.Objects.System
{
    /// <summary>
    /// This class handles a couple of pools which contain a bunch of particles.
    /// Particles work like dynamic/temp entities, they are not added to the gameobject manager.
    /// They will be updated on their own, and added to the managers display list. You should
    /// never updated particles, but instead be responsible for just displaying them when they
    /// are in the active state. When the particle pool is reset, it will cease work.
    /// </summary>
    /// <note>Particles should really on work with simple types, like sprites and simple shapes.</note>
    public class ParticlePool
    {
        private List<Particle> mAvailablePool;
        private List<Particle> mActivePool;

        private string mPoolName;


        public ParticlePool(string name)
        {
            mPoolName = name;
            mAvailablePool = new List<Particle>();
            mActivePool = new List<Particle>();
        }

        /// <summary>
        /// Builds count particles up front; if the entity type is unknown to the ETL nothing is
        /// added and the pool stays as it was, so GetParticle may then return null.
        /// </summary>
        public void CreateParticles(string entityType, int count)
        {
            if (ManticoreEngine.ETL.Contains(entityType))
            {
                for (int i = 0; i < count; ++i)
                {
                    Particle par = new Particle();
                    par.Initialize(ManticoreEngine.ETL.Find(entityType));
                    mAvailablePool.Add(par);
                }
            }
        }

        /// <summary>
        /// Returns every active particle to the available list at once without removing their
        /// entities from the entity manager, unlike Update.
        /// </summary>
        public void ResetActiveParticles()
        {
            mAvailablePool.AddRange(mActivePool);
            mActivePool.Clear();
        }

        /// <summary>
        /// Hands out the oldest available particle and resets it before use. Returns null when the
        /// pool is empty; the pool never grows on demand.
        /// </summary>
        public Particle GetParticle()
        {
            if (mAvailablePool.Count > 0)
            {
                Particle par = mAvailablePool[0];
                par.ResetParticle();

                mAvailablePool.RemoveAt(0);
                mActivePool.Add(par);

                return par;
            }
            else
                return null;
        }

        /// <summary>
        /// Expired or invisible particles are removed from the entity manager and moved back to the
        /// available list.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < mActivePool.Count; ++i)
            {
                if (mActivePool[i].IsExpired(gameTime) || mActivePool[i].IsVisible == false)
                {
                    ManticoreEngine.EntityManager.RemoveEntity(mActivePool[i].EntityId);
                    mAvailablePool.Add(mActivePool[i]);
                    // The index is decremented after RemoveAt so the element that shifted into
                    // slot i is still checked; without it every particle following a removed one
                    // would be skipped for a frame.
                    mActivePool.RemoveAt(i--);
                }
            }
        }

        public string Name
        {
            get { return mPoolName; }
        }

        public int ActiveParticleCount
        {
            get { return mActivePool.Count; }
        }

        public int AvailableParticleCount
        {
            get { return mAvailablePool.Count; }
        }


    }
}
