/*
 * Maps a composite background file to objects and back with XmlSerializer. Load reads a file into
 * a CompositeBackgroundXML and Save writes one out. On any exception, both log the error and
 * return null or false instead of throwing. Width, Height and the Layer list are the serialized
 * data. SortLayers orders the layers by SubLayerIndex and then renumbers them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace Manticore.Level
{
    /// <summary>
    /// The class that maps to the Composite Background XML (extension CBG)
    /// </summary>
    [XmlRoot("CompositeBackgroundFile", IsNullable = false)]
    public class CompositeBackgroundXML
    {
        private int mWidth;
        private int mHeight;

        [XmlElement("Width")]
        public int Width { get { return mWidth; } set { mWidth = value; } }

        [XmlElement("Height")]
        public int Height { get { return mHeight; } set { mHeight = value; } }

        private List<CompositeBackgroundLayerXML> mLayers;

        [XmlArray, XmlArrayItem("Layer", typeof(CompositeBackgroundLayerXML))]
        public List<CompositeBackgroundLayerXML> Layers { get { return mLayers; } set { mLayers = value; } }

        /// <summary>
        /// Starts with an empty list, so Layers is not null on a new instance.
        /// </summary>
        public CompositeBackgroundXML()
        {
            mLayers = new List<CompositeBackgroundLayerXML>();
        }

        public static CompositeBackgroundXML Load(string file)
        {
            TextReader reader = null;

            try
            {
                reader = new StreamReader(file);
                var serializer = new XmlSerializer(typeof(CompositeBackgroundXML));
                // DTDs are ignored and no XmlResolver is set, so external resources named in the
                // document are not resolved.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    // The using block disposes the XmlReader, and the finally block closes the
                    // StreamReader beneath it.
                    return serializer.Deserialize(xmlReader) as CompositeBackgroundXML;
                }
            }
            catch (Exception Ex)
            {
                ManticoreEngine.Logger.LogError(string.Format("Failed to load CBG: {0} because:\n{1}", file, Ex.Message));
                // Callers get null both for a missing or unreadable file and for XML that does not
                // fit the schema; the reason appears only in the log.
                return null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        public bool Save(string file)
        {
            TextWriter writer = null;

            try
            {
                writer = new StreamWriter(file);
                var serializer = new XmlSerializer(typeof(CompositeBackgroundXML));
                serializer.Serialize(writer, this);
                return true;
            }
            catch (Exception Ex)
            {
                ManticoreEngine.Logger.LogError("Failed to save CBG: " + file + " because: " + Ex.Message);
                return false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        public void SortLayers()
        {
            // Exchange sort: each position i is swapped with any later layer that has a smaller
            // SubLayerIndex. Ties can lose their order, e.g. [3a, 3b, 1] becomes [1, 3b, 3a]. An
            // empty list skips the loop, since Count - 1 is -1.
            for (int i = 0; i < mLayers.Count - 1; i++)
            {
                for (int j = i + 1; j < mLayers.Count; j++)
                {
                    if (mLayers[i].SubLayerIndex > mLayers[j].SubLayerIndex)
                    {
                        CompositeBackgroundLayerXML temp = mLayers[i];
                       
                        mLayers[i] = mLayers[j];
                        mLayers[j] = temp;
                    }
                }
            }

            NormalizeLayers();
        }

        /// <summary>
        /// Renumbers the layers to 0..Count-1 in list order. For example, indices 5, 2, 9, once
        /// sorted to 2, 5, 9, become 0, 1, 2.
        /// </summary>
        public void NormalizeLayers()
        {
            for (int i = 0; i < mLayers.Count; i++)
            {
                mLayers[i].SubLayerIndex = i;
            }
        }
    }
}
