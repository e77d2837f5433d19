using System.Collections.Generic;



using Microsoft.Xna.Framework;



namespace Ramen.Objects.System

{
    public class ParticlePoolManager

    {

        const int DefaultParticleCount = 50;

        // The particle library
        private Dictionary<string, ParticlePool> mParticleLib;

        // The globabl bag of particle emitters
        private List<ParticleEmitter> mParticleEmitters;

        // The instance
        private static ParticlePoolManager mPPM;

        /// <summary>
        /// There is a single instance, created by the static constructor. Public construction makes
        /// separate managers.
        /// </summary>
        public static ParticlePoolManager Instance()
        {
            return mPPM;
        }

        /// <summary>
        /// Static Constructor
        /// </summary>
        static ParticlePoolManager()
        {
            mPPM = new ParticlePoolManager();
        }

        /// <summary>
        /// Contructor
        /// </summary>
        public ParticlePoolManager()
        {
            mParticleLib = new Dictionary<string, ParticlePool>();
            mParticleEmitters = new List<ParticleEmitter>();
        }

        /// <summary>
        /// This will return a requested pool. The user should know the entity they want to pool
        /// </summary>
        /// <param name="poolName"> The particle pool name </param>
        /// <returns> a pointer to a pool </returns>
        public ParticlePool GetPool(string poolName, string[] particleBagEntities, bool isBag)
        {
            // Pools are cached by name. Later calls with the same name return the first pool and
            // ignore the entity list and isBag.
            if (mParticleLib.ContainsKey(poolName))
            {
                return mParticleLib[poolName];
            }
            else
            {
                CreatePool(poolName, particleBagEntities, isBag);
                return mParticleLib[poolName];
            }
        }

        /// <summary>
        /// This method will create a generic particle pool
        /// </summary>
        private void CreatePool(string poolName, string[] particleBagEntities, bool isBag)
        {
            // create a new pool
            ParticlePool newPool = new ParticlePool(poolName);

            // Only the first entity is pooled, with 50 particles. particleBagEntities must have at
            // least one element.
            newPool.CreateParticles(particleBagEntities[0], DefaultParticleCount);

            // Add to lib
            mParticleLib.Add(poolName, newPool);
        }

        /// <summary>
        /// Once an emitter has requested a pool and used it....Now we will hold onto the emitter until its
        /// done being used
        /// </summary>
        /// <param name="emitter"> The thing using the pool </param>
        public void AddEmitter(ParticleEmitter emitter)
        {
            // Registering an emitter also starts it.
            mParticleEmitters.Add(emitter);
            emitter.Start();
        }

        /// <summary>
        /// Basic update call
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // updating emitters
            for (int i = 0; i < mParticleEmitters.Count; i++)
            {
                // Remove if needed
                if (mParticleEmitters[i].IsFinished)
                {
                    // When an entry is removed, the index steps back so the next emitter is not
                    // skipped. Finished emitters are not updated again.
                    mParticleEmitters.RemoveAt(i);
                    i--;
                }
                else
                {
                    mParticleEmitters[i].Update(gameTime);
                }
            }


            // updating pools
            foreach (ParticlePool item in mParticleLib.Values)
            {
                item.Update(gameTime);
            }
        }
    }
}
