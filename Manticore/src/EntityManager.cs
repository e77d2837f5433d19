using System.Collections.Generic;
using System.Linq;
using Manticore.Objects;

namespace Manticore
{
    /// <summary>
    /// Keeps two indexes over the same entities, by id and by name, which must always be added and
    /// removed together.
    /// </summary>
    public class EntityManager<T> where T : BaseEntity
    {
        private Dictionary<uint, T> mEntities;
        private Dictionary<string, T> mEntitiesByName;
        private List<EntityHandle> mDeletionQueue;

        public EntityManager()
        {
            // Starts with a large capacity so that loading a level does not keep resizing the
            // tables.
            mEntities = new Dictionary<uint, T>(Globals.MaxEntityDictionarySize);
            mEntitiesByName = new Dictionary<string, T>(Globals.MaxEntityDictionarySize);
            mDeletionQueue = new List<EntityHandle>(64);
        }

        public void Clear()
        {
            mEntities.Clear();
            mEntitiesByName.Clear();
            mDeletionQueue.Clear();
        }

        /// <summary>
        /// Adds an MO to the manager
        /// </summary>
        /// <param name="entity">the MO being added</param>
        public void AddEntity(T entity)
        {
            if (!mEntities.ContainsKey(entity.EntityId))
            {
                mEntities.Add(entity.EntityId, entity);
                // Names must be unique: a second entity with a new id but an existing name throws
                // here after it was already added by id, leaving the two tables out of step.
                mEntitiesByName.Add(entity.Name, entity);

                entity.UpdateParentPartitions();
            }
            else
            {
                ManticoreEngine.Logger.LogWarning(
                    "This entity already exists in the manager: "
                    + entity.Name + " ID: " + entity.EntityId);
            }
        }

        /// <summary>
        /// Removes an MO from the manager
        /// </summary>
        /// <param name="entityId"></param>
        public void RemoveEntity(uint entityId)
        {
            if (mEntities.ContainsKey(entityId))
            {
                T entity = mEntities[entityId];
                // Cleanup runs before the entity leaves both tables, while it can still be found
                // by name.
                mEntitiesByName[entity.Name].Cleanup();
                mEntities.Remove(entityId);
                mEntitiesByName.Remove(entity.Name);
            }
        }

        public void RemoveEntity(string entityName)
        {
            if (mEntitiesByName.ContainsKey(entityName))
            {
                T entity = mEntitiesByName[entityName];
                RemoveEntity(entity.EntityId);
            }
        }

        /// <summary>
        /// Enqueues an entity for deletion. Call CleanupEntities 
        /// </summary>
        /// <param name="entityHandle">The entity being queued for deletion</param>
        public void EnqueueForDeletion(EntityHandle entityHandle)
        {
            // Duplicates are allowed here; CleanupEntities skips entries whose entity is already
            // gone.
            mDeletionQueue.Add(entityHandle);
        }

        /// <summary>
        /// Deletes items marked for deletion
        /// </summary>
        public void CleanupEntities()
        {
            // Removal is deferred to this pass so that entities are not removed from the tables
            // while other code is iterating over them.
            for (int i = 0; i < mDeletionQueue.Count; i++)
            {
                BaseEntity entity = this[mDeletionQueue[i].EntityId];
                if (entity != null)
                    RemoveEntity(mDeletionQueue[i].EntityId);
            }
            mDeletionQueue.Clear();
        }

        /// <summary>
        /// Gets entities by type
        /// </summary>
        /// <typeparam name="T1">The type of entity to get</typeparam>
        /// <returns>A list of entities that are of type T1</returns>
        public List<T1> GetEntitiesByType<T1>() where T1 : BaseEntity
        {
            List<T1> entities = new List<T1>();
            // Order follows the dictionary's own order, not the order in which entities were
            // added.
            foreach (T obj in mEntities.Values)
                if (obj is T1)
                    entities.Add(obj as T1);
            return entities;
        }


        /// <summary>
        /// Gets an entity given its ID
        /// </summary>
        /// <param name="entityId">The ID of the entity to get</param>
        /// <returns>A game entity</returns>
        public T this[uint entityId]
        {
            get
            {
                if (mEntities.ContainsKey(entityId))
                    return mEntities[entityId];
                return null;
            }
        }
        public T this[string entityName]
        {
            get
            {
                if (mEntitiesByName.ContainsKey(entityName))
                    return mEntitiesByName[entityName];
                return null;
            }
        }
    }
}
