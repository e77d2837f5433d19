using System.Xml.Serialization;
using Manticore.Objects;

namespace Manticore.Objects
{
    /// <summary>
    /// A EntityHandle is a wrapper for resolving an entity id at time of use; 
    /// this contruct avoids us from holding a reference to a BaseEntity directly, because the entity
    /// may have been deleted or terminated from the global entity manager
    /// 
    /// The idea is that the entity, when it is time to use, is being requested and the manager
    /// will give back the entity if it still exists; if it has been terminated, then no issue since
    /// we only have the key and therefore cannot use it. 
    /// </summary>
    public struct EntityHandle
    {
        #region Fields
        /// <summary>
        /// Only the id is stored; the entity is looked up again on every access, so a removed
        /// entity shows up as null instead of a stale reference.
        /// </summary>
        public uint EntityId;
        #endregion
        
        #region Constructors
        public EntityHandle(uint entityId)
        {
            EntityId = entityId;
        }
        #endregion
        
        #region Public Methods
        /// <summary>
        /// Called to retrieve the actual entity, by its UID, from the Entity Manager; this will
        /// return NULL if the entity does not exist, such as the entity being removed or terminated from the manager
        /// </summary>
        public BaseEntity GetEntity()
        {
            return ManticoreEngine.EntityManager[EntityId];
        }

        /// <summary>
        /// Checks if the current entity handle is valid; this is the same as checking 
        /// GetEntity() == null
        /// </summary>
        public bool IsValid()
        {
            // Does the same lookup as GetEntity, so the result can change between this call and a
            // later Entity access.
            return ManticoreEngine.EntityManager[EntityId] != null;
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Same as checking if (IsValid()) or if (GetEntity() == null)
        /// </summary>
        public bool EntityExists
        {
            get { return (GetEntity() != null); }
        }

        /// <summary>
        /// Says Entity; returns the actual entity
        /// </summary>
        public BaseEntity Entity
        {
            // Does a manager lookup on each access; callers that use it several times look it up
            // each time.
            get { return GetEntity(); }
        }
        #endregion

        #region Static Properties
        /// <summary>
        /// Holds id 0; whether it resolves to an entity depends on what the manager stores under 0.
        /// </summary>
        public static readonly EntityHandle Empty = new EntityHandle(EIDManager.NullID);
        #endregion
    }
}
