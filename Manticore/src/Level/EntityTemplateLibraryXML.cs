namespace Manticore.Level
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// An Encapsulation class for a library of entity template XML files
    /// </summary>
    [XmlRootAttribute("EntityTemplateLibrary", IsNullable = false)]
    public class EntityTemplateLibraryXML
    {
        #region Variables

        /// <summary>
        /// The attached list of Entities for this library
        /// </summary>
        List<EntityStubXML> mEntities;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public EntityTemplateLibraryXML()
        {
            this.mEntities = new List<EntityStubXML>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the Entities
        /// </summary>
        [XmlArray("Entities"), XmlArrayItem("Entity", typeof(EntityStubXML))]
        public List<EntityStubXML> Entities
        {
            get
            {
                return this.mEntities;
            }

            set { this.mEntities = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new entity stub built from a name and an entity type
        /// </summary>
        /// <param name="name">The name of the entity</param>
        /// <param name="entityTypeString">The name of the entity template</param>
        public void Add(string name, string entityTypeString)
        {
            mEntities.Add(new EntityStubXML(name, entityTypeString));
        }

        /// <summary>
        /// Adds an entity stub to the entities
        /// </summary>
        /// <param name="edt"></param>
        public void Add(EntityStubXML edt)
        {
            mEntities.Add(edt);
        }

        /// <summary>
        /// Removes the first entity whose type matches, ignoring case
        /// </summary>
        /// <param name="entityTypeString"></param>
        public void Remove(string entityTypeString)
        {
            for (int i = 0; i < mEntities.Count; i++)
            {
                // Only the first match is removed, even if several templates share the same type.
                if (mEntities[i].EntityType.Equals(entityTypeString, StringComparison.OrdinalIgnoreCase))
                {
                    mEntities.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a stub entity by name of the entity or null to indicate failure
        /// </summary>
        /// <param name="entityTypeString">The name of the entity template</param>
        /// <returns>An EntityStub describing the peremters of a new entity</returns>
        public EntityStubXML Find(string entityTypeString)
        {
            IEnumerable<EntityStubXML> query =
               from n in mEntities
               where n.EntityType.ToLower().Equals(entityTypeString.ToLower())
               select n;

            // Count() runs the whole query, then First() runs it again. Only the first match is
            // returned.
            if (query.Count() > 0)
            {
                return query.First();
            }
            return null;
        }

        /// <summary>
        /// Update - Remove and Insert operation. 
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="newEntity"></param>
        public void Update(EntityStubXML entity, EntityStubXML newEntity)
        {
            if (entity != null)
            {
                // IndexOf uses EntityStubXML's own Equals. A match is replaced in place, so the
                // list order stays the same.
                int index = mEntities.IndexOf(entity);
                if (index >= 0)
                {
                    mEntities.RemoveAt(index);
                    mEntities.Insert(index, newEntity);
                    return;
                }
            }

            // If entity is null or not in the list, newEntity is added at the end instead.
            Add(newEntity);
        }

        /// <summary>
        /// Returns TRUE if the collection Contains at least a template with the name specified.
        /// </summary>
        /// <param name="entityTypeString"></param>
        /// <returns></returns>
        public bool Contains(string entityTypeString)
        {
            IEnumerable<EntityStubXML> query =
               from n in mEntities
               where n.EntityType.ToLower().Equals(entityTypeString.ToLower())
               select n;

            return (query.Count() > 0);
        }


        /// <summary>
        /// Saves an object out to a file as XML Document.
        /// </summary>
        /// <param name="file">The Filename to Write Out.</param>
        public bool Save(String file)
        {
            TextWriter writer = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(EntityTemplateLibraryXML));
                writer = new StreamWriter(file);
                // The list is written out in the XML shape set by the XmlArray and XmlArrayItem
                // attributes on Entities.
                serializer.Serialize(writer, this);

                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a bad path or a serialization error, is returned as false
                // and the exception is not passed on.
                return false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        /// <summary>
        /// Attempts to load a file and return the object that is in it stored as
        /// XML
        /// </summary>
        /// <param name="file">The file to check/load/destreamline from</param>
        /// <returns>The object or null on failure</returns>
        public static EntityTemplateLibraryXML Load(String file)
        {
            TextReader reader = null;
            try
            {
                if (!File.Exists(file))
                {
                    return null;
                }

                XmlSerializer serializer = new XmlSerializer(typeof(EntityTemplateLibraryXML));
                reader = new StreamReader(file);
                XmlReaderSettings settings = new XmlReaderSettings();
                // Turning off DTD processing and clearing the resolver stops the file from pulling
                // in external entities or other resources.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    // Deserializing into the wrong root type gives null through "as", and a parse
                    // failure is caught below. Both give null.
                    return serializer.Deserialize(xmlReader) as EntityTemplateLibraryXML;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        #endregion
    }
}
