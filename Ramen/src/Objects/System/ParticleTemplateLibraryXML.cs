/*
 * Holds a list of particle emitter templates that is saved to and loaded from an XML file with
 * XmlSerializer, and converts each template into the engine's emitter settings. Templates are
 * looked up by pool name without regard to case, and Add refuses a name already present. Update
 * swaps a template in place by object reference and falls back to Add when that reference is not
 * found. Save and Load report failure through false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Manticore;
using Microsoft.Xna.Framework;

namespace Ramen.Objects.System
{
    [XmlRoot("ParticleTemplateLibrary", IsNullable = false)]
    public class ParticleTemplateLibraryXML
    {
        [XmlArrayItem("Emitter", typeof(ParticleEmitterXML))]
        [XmlArray("Emitters")]
        public List<ParticleEmitterXML> Emitters
        {
            // The setter is public so XmlSerializer can fill the list on load; a list assigned
            // here is used as is, without duplicate checks.
            get { return mEmitters; }
            set { mEmitters = value; }
        }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor, and it gives a new instance
        /// an empty, non-null list.
        /// </summary>
        public ParticleTemplateLibraryXML()
        {
            mEmitters = new List<ParticleEmitterXML>();
        }

        public void Add(ParticleEmitterXML emitter)
        {
            // A template whose pool name already exists, in any letter case, is ignored, so the
            // first one added stays.
            if (Contains(emitter.ParticlePoolName) == false)
            {
                mEmitters.Add(emitter);
            }
        }

        public void Remove(string poolName)
        {
            for (int i = 0; i < mEmitters.Count; i++)
            {
                // Only the first matching template is removed, and a missing name does nothing;
                // this uses CurrentCultureIgnoreCase, while Find and Contains lower-case both
                // names instead.
                if (mEmitters[i].ParticlePoolName.Equals(poolName, StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    mEmitters.RemoveAt(i);
                    return;
                }
            }
        }

        public ParticleEmitterXML Find(string poolName)
        {
            // Both sides are lower-cased, so every stored template and the argument need a
            // non-null pool name or ToLower throws NullReferenceException.
            var results = from n in mEmitters
                          where n.ParticlePoolName.ToLower().Equals(poolName.ToLower())
                          select n;

            // Count() runs the query once and First() runs it again; the earliest match in list
            // order is returned.
            if (results.Count() > 0)
            {
                return results.First();
            }
            return null;
        }

        public void Update(ParticleEmitterXML emitter, ParticleEmitterXML newEmitter)
        {
            if (emitter != null)
            {
                // IndexOf compares by reference here, because ParticleEmitterXML does not override
                // Equals; an equal-looking copy is not found.
                int index = mEmitters.IndexOf(emitter);
                if (index >= 0)
                {
                    mEmitters.RemoveAt(index);
                    mEmitters.Insert(index, newEmitter);
                    return;
                }
            }
            // Reached when emitter is null or not in the list; Add then skips newEmitter if its
            // pool name is already taken, so the call can change nothing.
            Add(newEmitter);
        }

        public bool Contains(string poolName)
        {
            var results = from n in mEmitters
                          where n.ParticlePoolName.ToLower().Equals(poolName.ToLower())
                          select n;

            return results.Count() > 0;
        }

        public bool Save(string file)
        {
            TextWriter writer = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(ParticleTemplateLibraryXML));
                writer = new StreamWriter(file);
                // Any exception while creating the serializer, opening the file or writing it
                // makes the method return false; the finally block closes the writer on both
                // paths.
                ser.Serialize(writer, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        public static ParticleTemplateLibraryXML Load(string file)
        {
            TextReader reader = null;
            try
            {
                // A missing file returns null before any serializer is created; malformed XML also
                // yields null through the catch.
                if (File.Exists(file) == false)
                    return null;

                XmlSerializer ser = new XmlSerializer(typeof(ParticleTemplateLibraryXML));
                reader = new StreamReader(file);
                return ser.Deserialize(reader) as ParticleTemplateLibraryXML;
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

        #region Members

        private List<ParticleEmitterXML> mEmitters;

        #endregion
    }

    #region ParticleEmitterXML
    /// <summary>
    /// One emitter template as stored in XML; each property maps to the element named in its
    /// XmlElement attribute.
    /// </summary>
    public class ParticleEmitterXML
    {
        private string mParticlePoolName;
        private Vector2 mMinVelocity;
        private Vector2 mMaxVelocity;
        private bool mEnableGravity;
        private bool mEnableAirFriction;
        private Particle.RenderMode mParticleRenderMode;
        private int mStartAngle;
        private int mMaxAngleRange;
        private int mDuration;
        private int mParticleTTL;
        private int mMaxFrequency;
        private int mMinFrequency;
        private int mParticlesPerInterval;
        private float mAlphaRampSpeed;
        private float mRotationSpeed;
        private bool mIsBag;
        private string[] mParticleEntityNames;

        [XmlElement("PoolName")] public string ParticlePoolName { get { return mParticlePoolName; } set { mParticlePoolName = value; } }
        [XmlElement("MinVelocity")] public Vector2 MinVelocity { get { return mMinVelocity; } set { mMinVelocity = value; } }
        [XmlElement("MaxVelocity")] public Vector2 MaxVelocity { get { return mMaxVelocity; } set { mMaxVelocity = value; } }
        [XmlElement("EnableGravity")] public bool EnableGravity { get { return mEnableGravity; } set { mEnableGravity = value; } }
        [XmlElement("EnableAirFriction")] public bool EnableAirFriction { get { return mEnableAirFriction; } set { mEnableAirFriction = value; } }
        [XmlElement("RenderMode")] public Particle.RenderMode ParticleRenderMode { get { return mParticleRenderMode; } set { mParticleRenderMode = value; } }
        [XmlElement("StartAngle")] public int StartAngle { get { return mStartAngle; } set { mStartAngle = value; } }
        [XmlElement("MaxAngleRange")] public int MaxAngleRange { get { return mMaxAngleRange; } set { mMaxAngleRange = value; } }
        [XmlElement("Duration")] public int Duration { get { return mDuration; } set { mDuration = value; } }
        [XmlElement("ParticleTTL")] public int ParticleTTL { get { return mParticleTTL; } set { mParticleTTL = value; } }
        [XmlElement("MaxFrequency")] public int MaxFrequency { get { return mMaxFrequency; } set { mMaxFrequency = value; } }
        [XmlElement("MinFrequency")] public int MinFrequency { get { return mMinFrequency; } set { mMinFrequency = value; } }
        /// <summary>
        /// The element name is the singular ParticlePerInterval, unlike the property name, so files
        /// must use that spelling.
        /// </summary>
        [XmlElement("ParticlePerInterval")] public int ParticlesPerInterval { get { return mParticlesPerInterval; } set { mParticlesPerInterval = value; } }
        [XmlElement("AlphaRampSpeed")] public float AlphaRampSpeed { get { return mAlphaRampSpeed; } set { mAlphaRampSpeed = value; } }
        [XmlElement("RotationSpeed")] public float RotationSpeed { get { return mRotationSpeed; } set { mRotationSpeed = value; } }
        [XmlElement("IsParticleBag")] public bool IsParticleBag { get { return mIsBag; } set { mIsBag = value; } }
        [XmlArray("Particles")]
        [XmlArrayItem("PX", typeof(string))] public string[] ParticleBag { get { return mParticleEntityNames; } set { mParticleEntityNames = value; } }
        
        public ParticleEmitterXML()
        {
        }

        /// <summary>
        /// Copies every field into a new EmitterSettings; the name array is assigned, not cloned,
        /// so both objects share it.
        /// </summary>
        public ParticleEmitter.EmitterSettings ToEmitterSettings()
        {
            ParticleEmitter.EmitterSettings s = new ParticleEmitter.EmitterSettings();
            s.ParticlePoolName = mParticlePoolName;
            s.MinVelocity = mMinVelocity;
            s.MaxVelocity = mMaxVelocity;
            s.EnableGravity = mEnableGravity;
            s.EnableAirFriction = mEnableAirFriction;
            s.ParticleRenderMode = mParticleRenderMode;
            s.StartAngle = mStartAngle;
            s.MaxAngleRange = mMaxAngleRange;
            s.Duration = mDuration;
            s.ParticleTTL = mParticleTTL;
            s.MaxFrequency = mMaxFrequency;
            s.MinFrequency = mMinFrequency;
            s.ParticlesPerInterval = mParticlesPerInterval;
            s.AlphaRampSpeed = mAlphaRampSpeed;
            s.RotationSpeed = mRotationSpeed;
            s.IsParticleBag = mIsBag;
            s.ParticleEntityNames = mParticleEntityNames;
            return s;
        }
    }
    #endregion
}
