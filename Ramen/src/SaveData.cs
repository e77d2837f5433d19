/*
 * Base for XML save files, with three save/load pairs that differ only in where the bytes go: a
 * StorageContainer file, an isolated storage file, or a caller's stream. Each serializes the whole
 * object with an XmlSerializer for the type argument T. Each catches every exception, logs it with
 * the file name, and returns false or null instead of throwing. Writers and readers are closed in
 * finally, which also closes the underlying stream.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Manticore;

namespace Ramen
{
    public abstract class SaveData
    {
        #region Serialization Methods
        /// <summary>
        /// T should be the object's own runtime type, as in Save&lt;PlayerSaveData&gt;. Serializing
        /// an object the serializer for T doesn't know throws, which lands in the catch and returns
        /// false.
        /// </summary>
        public virtual bool Save<T>(string fileName, StorageContainer container) where T : SaveData
        {
            TextWriter textWriter = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                // FileMode.Create replaces any existing file of that name.
                Stream stream = container.OpenFile(fileName, FileMode.Create);

                textWriter = new StreamWriter(stream);
                serializer.Serialize(textWriter, this);

                return true;
            }
            catch (Exception ex)
            {
                ManticoreEngine.Logger.LogError(string.Format("Could not save file: {0} because: {1}", fileName, ex.Message));

                return false;
            }
            finally
            {
                // textWriter is still null if OpenFile threw, so only a writer that was
                // constructed gets closed.
                if (textWriter != null)
                {
                    textWriter.Close();
                }
            }
        }
        /// <summary>
        /// Transfers data from the specified filename and the specified container into a data instance
        /// </summary>
        public static T Load<T>(string fileName, StorageContainer container) where T : SaveData
        {
            TextReader textReader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                // FileMode.Open throws when the file doesn't exist, which the catch turns into a
                // null result.
                Stream stream = container.OpenFile(fileName, FileMode.Open);

                using (textReader = new StreamReader(stream))
                {
                    return serializer.Deserialize(textReader) as T;
                }
            }
            catch (Exception ex)
            {
                ManticoreEngine.Logger.LogError(string.Format("Could not load file: {0} because: {1}", fileName, ex.Message));

                return null;
            }
            finally
            {
                // The using block has already disposed the reader, so this second Close has no
                // further effect.
                if (textReader != null)
                {
                    textReader.Close();
                }
            }
        }

        public virtual bool SaveToStorage<T>(string fileName, IsolatedStorageFile container) where T : SaveData
        {
            TextWriter textWriter = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                Stream stream = container.OpenFile(fileName, FileMode.Create);

                textWriter = new StreamWriter(stream);
                serializer.Serialize(textWriter, this);

                return true;
            }
            catch (Exception ex)
            {
                ManticoreEngine.Logger.LogError(string.Format("Could not save file: {0} because: {1}", fileName, ex.Message));

                return false;
            }
            finally
            {
                if (textWriter != null)
                {
                    textWriter.Close();
                }
            }
        }
        /// <summary>
        /// Same failure handling as Load: a missing file or unreadable XML is logged and returned
        /// as null.
        /// </summary>
        public static T LoadFromStorage<T>(string fileName, IsolatedStorageFile container) where T : SaveData
        {
            TextReader textReader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                Stream stream = container.OpenFile(fileName, FileMode.Open);

                using (textReader = new StreamReader(stream))
                {
                    return serializer.Deserialize(textReader) as T;
                }
            }
            catch (Exception ex)
            {
                ManticoreEngine.Logger.LogError(string.Format("Could not load file: {0} because: {1}", fileName, ex.Message));

                return null;
            }
            finally
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }
        }

        /// <summary>
        /// fileName is used only in the error message. Closing the writer in finally closes str as
        /// well, so the caller can't keep using its stream afterwards.
        /// </summary>
        public virtual bool SaveToStream<T>(string fileName, Stream str) where T : SaveData
        {
            TextWriter textWriter = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                textWriter = new StreamWriter(str);
                serializer.Serialize(textWriter, this);

                return true;
            }
            catch (Exception ex)
            {
                ManticoreEngine.Logger.LogError(string.Format("Could not save file: {0} because: {1}", fileName, ex.Message));

                return false;
            }
            finally
            {
                if (textWriter != null)
                {
                    textWriter.Close();
                }
            }
        }
        /// <summary>
        /// Disposing the reader closes str too, whether deserialization succeeded or failed.
        /// </summary>
        public static T LoadFromStream<T>(string fileName, Stream str) where T : SaveData
        {
            TextReader textReader = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));

                using (textReader = new StreamReader(str))
                {
                    return serializer.Deserialize(textReader) as T;
                }
            }
            catch (Exception ex)
            {
                ManticoreEngine.Logger.LogError(string.Format("Could not load file: {0} because: {1}", fileName, ex.Message));

                return null;
            }
            finally
            {
                if (textReader != null)
                {
                    textReader.Close();
                }
            }
        }
        #endregion
        /// <summary>
        /// Empty hook; subclasses such as PlayerSaveData override it to fill in their starting
        /// data.
        /// </summary>
        public virtual void Initialize()
        {

        }
    }
}
