using System;
using System.Xml.Serialization;
using CoreData2D;
using Manticore.Objects;
using Microsoft.Xna.Framework;

namespace Manticore.Level
{
    /// <summary>
    /// The in-game entity stub--all the information needed to build runtime entities
    /// </summary>
    [Serializable]
    public class EntityStubXML
    {
        /// <summary>
        /// The name to use for a stub that is simply a prefab to use when building
        /// new objects.  Each stub container has only one of these.
        /// </summary>
        public const string StubName = "TEMPLATE_STUB";

        /// <summary>
        /// Default name for a blank object
        /// </summary>
        public const string DefaultNoName = "Unnamed Object";

        /// <summary>
        /// The name to looks for when spawning this entitiy.
        /// </summary>
        private string mEntityName;

        /// <summary>
        /// The type to load as our entity.
        /// </summary>
        private string mEntityType;

        /// <summary>
        /// The client-driven type to use to spawn this entity.  Determines which
        /// "spawn prototype" is used to
        /// assemble this entity.
        /// </summary>
        private SpawnType mSpawnType;

        /// <summary>
        /// The location in the map to spawn at
        /// </summary>
        private Vector2 mPosition;

        /// <summary>
        /// A flag to indicate that this entity will make use of 
        /// game data properties for its stats.  While the entity
        /// can be loaded with its own unique properties, we still
        /// need to know when its set to use override properties we
        /// set here.
        /// </summary>
        private bool mUseDefaultProperties;

        /// <summary>
        /// local instances of properties
        /// </summary>
        private PropertyTable mProperties;

        /// <summary>
        /// The list of game objects that go into making a GameObject complete
        /// An entity will normally use the default resources--it will not want its
        /// own unique animation list unless it will not work with all animations.
        /// </summary>
        private NPAnimationListXML mAnimations;

        /// <summary>
        /// The creator of new game entities.  Every game entity is built from the working
        /// copy of its creator.
        /// </summary>
        private DynamicStateTemplateXML mDST;

        /// <summary>
        /// Default constructor for serializing.  Don't use it--use the properly inited constructors
        /// </summary>
        public EntityStubXML()
        {
            // Only name, display name and the three containers are set here; type stays null and
            // spawn type and position take their default values until the serializer fills them.
            mEntityName = DefaultNoName;
            mDisplayName = string.Empty;
            mProperties = new PropertyTable();
            mAnimations = new NPAnimationListXML();
            mDST = new DynamicStateTemplateXML();
        }


        /// <summary>
        /// This is the only valid constructor to use for an EntityStubXML.  This option configures
        /// the object as a user created one--the defaults are set up for being a Design-Time
        /// PreFab for properties
        /// </summary>
        /// <param name="entityName"></param>
        /// <param name="typeName"></param>
        public EntityStubXML(string entityName, string typeName)
        {
            // Display name is not set by this constructor, so it stays null until assigned.
            mEntityName = entityName;
            mEntityType = typeName;
            mSpawnType = SpawnType.Object;
            // Design-time prefabs start out following the game's expected properties; the design
            // tool flips this when it wants the stub's own values.
            mUseDefaultProperties = true;       // assume it'll be using what the game expects unless design-tool says otherwise
            mPosition = Vector2.Zero;
            mProperties = new PropertyTable();
            mAnimations = new NPAnimationListXML();
            mDST = new DynamicStateTemplateXML();
        }




        /// <summary>
        /// Construct a deep-copy of the Object Stub XML filled with 
        /// basic data
        /// </summary>
        /// <returns></returns>
        public EntityStubXML Clone()
        {
            // Properties, animations and DST are cloned so the copy can be edited without touching
            // the source; display name is not carried over.
            return new EntityStubXML(mEntityName, mEntityType)
            {
                mSpawnType = this.mSpawnType,
                mPosition = this.mPosition,
                Properties = this.mProperties.Clone(),
                mAnimations = this.mAnimations.Clone(),
                mUseDefaultProperties = this.mUseDefaultProperties,
                mDST = this.mDST.Clone()
            };
        }

        /// <summary>
        /// The name of the entity
        /// </summary>
        [XmlElementAttribute("Name")]
        public string Name
        {
            get { return mEntityName; }
            set { mEntityName = value; }
        }

        /// <summary>
        /// The type this entity is
        /// </summary>
        [XmlElementAttribute("EntityType")]
        public string EntityType
        {
            get { return mEntityType; }
            set { mEntityType = value; }
        }

        /// <summary>
        /// Since more than one object can share the same internal
        /// name, this field is used to distinguish a master internal name, and
        /// a general display name.
        /// Useful for items that can spawn many copies of themselves, like 
        /// projectiles.  It makes sense to classify all these letters as
        /// a "Letter", yet allow the user to see a whole list of unique names
        /// for each one.
        /// </summary>
        private string mDisplayName;


        /// <summary>
        /// The friendly display name for this entity.
        /// </summary>
        [XmlElementAttribute("DisplayName")]
        public string DisplayName
        {
            get { return mDisplayName;  }
            set { mDisplayName = value;  }
        }

        /// <summary>
        /// The spawn type for this entity
        /// </summary>
        [XmlElementAttribute("SpawnType")]
        public SpawnType EntitySpawnType
        {
            get { return mSpawnType;  }
            set { mSpawnType = value;  }
        }

        /// <summary>
        /// The spawn position
        /// </summary>
        [XmlElementAttribute("Position")]
        public Vector2 Position
        {
            get { return mPosition;  }
            set { mPosition = value;  }
        }

        /// <summary>
        /// The properties for this level.  These can correspond both to runtime level
        /// values, as well as the properties for specialized entities.
        /// </summary>
        [XmlElementAttribute("Properties")]
        public PropertyTable Properties
        {
            get { return mProperties; }
            set { mProperties = value; }
        }

        /// <summary>
        /// Whether or not this entity should use the default
        /// properties or not.
        /// </summary>
        [XmlElementAttribute("UseDefaultProperties")]
        public bool UseDefaultProperties
        {
            get { return mUseDefaultProperties; }
            set { mUseDefaultProperties = value; }
        }





        /// <summary>
        /// The on-the-fly generated Sprite
        /// </summary>
        [XmlElementAttribute("Sprite")]
        public NPAnimationListXML AnimationList
        {
            // Exposed to XML as "Sprite" although it holds the whole animation list; renaming the
            // element breaks existing level files.
            get { return mAnimations; }
            set { mAnimations = value; }
        }

        /// <summary>
        /// Definition of the DST.
        /// </summary>
        [XmlElementAttribute("DST")]
        public DynamicStateTemplateXML DST
        {
            get { return mDST; }
            set { mDST = value; }
        }

        /// <summary>
        /// Defines how the engine will handle the spawned object, since
        /// different entities have different heirarchies, along with different
        /// sets of needed data, assets, and object behavior.
        /// 
        /// All pre-made entities that are base-classed are defined.
        /// </summary>
        public enum SpawnType
        {
            /// <summary>
            /// A simple, autopilot object.
            /// </summary>
            Object,

            /// <summary>
            /// One that behaves in a special fashion, typically a simple, one-directional sprite.
            /// </summary>
            Effect,

            /// <summary>
            /// An object that has state, exhibits AI, and can handle team input
            /// </summary>
            Player,

            /// <summary>
            /// An object with scriptible state information
            /// </summary>
            NPC,

            /// <summary>
            /// An object that has state, is AI driven, and has attributes related to monsters.  Attached to the
            /// DST.
            /// </summary>
            Monster,

            /// <summary>
            /// An object that behaves as a single weapon
            /// </summary>
            Weapon,

            /// <summary>
            /// An object that behaves as a single equipment item
            /// </summary>
            Equipment,

            /// <summary>
            /// An object that has state and is handled as an item
            /// object.
            /// </summary>
            Item,
         
            /// <summary>
            /// An object that simply exists as an image, perhaps with a timer, that
            /// is typically handled unilaterally--not tied to the game's expensive
            /// state machine.
            /// </summary>
            Particle,

            /// <summary>
            /// An object that is internally created by the engine to support
            /// basic objects.
            /// </summary>
            INTERNAL
        }
    }
}
