/*
 * Describes, in a form XmlSerializer can read and write, an entity's set of named states and the
 * state it starts in; each state names an animation, a script and two flags. The template maps to
 * a StartingState element and a States array of State elements, and each state maps to a Name
 * attribute plus child elements. Clone makes a deep copy by cloning each state. ToDynamicStateInfo
 * turns one state into the runtime DynamicStateInfo form.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Manticore.Level
{
    public class DynamicStateTemplateXML
    {
        private List<DynamicStateXML> mStates;
        private string mStartingState;

        /// <summary>
        /// Both fields start non-null, so a template built by the serializer or by code has an
        /// empty name and an empty list when the XML leaves those elements out.
        /// </summary>
        public DynamicStateTemplateXML()
        {
            mStartingState = String.Empty;
            mStates = new List<DynamicStateXML>();
        }

        /// <summary>
        /// The new list gets a fresh copy of each state, so editing a state in the clone leaves the
        /// source template untouched; the starting-state string can be shared because strings are
        /// immutable.
        /// </summary>
        public DynamicStateTemplateXML Clone()
        {
            DynamicStateTemplateXML cloned = new DynamicStateTemplateXML();
            cloned.StartingState = mStartingState;

            for (int i = 0; i < mStates.Count; ++i)
            {
                cloned.States.Add(mStates[i].Clone());
            }

            return cloned;
        }

        [XmlElement("StartingState")]
        public string StartingState
        {
            get { return mStartingState; }
            set { mStartingState = value; }
        }

        [XmlArray("States"), XmlArrayItem("State")]
        public List<DynamicStateXML> States
        {
            get { return mStates; }
            set { mStates = value; }
        }
    }

    public class DynamicStateXML
    {
        private string mStateName;
        private string mAnimationToPlay;
        private bool mUseBaseAnimation;
        private string mScript;
        private bool mKillEntityOnAnimFinish;

        public DynamicStateXML()
        {
        }

        /// <summary>
        /// All five fields are copied one to one; sharing the string references is enough for an
        /// independent copy since strings cannot change.
        /// </summary>
        public DynamicStateXML Clone()
        {
            return new DynamicStateXML { StateName = mStateName, AnimationToPlay = mAnimationToPlay, Script = mScript, UseBaseAnimation = mUseBaseAnimation, KillOnAnimationFinish = mKillEntityOnAnimFinish };
        }

        /// <summary>
        /// Fields are renamed on the way: AnimationToPlay becomes AnimationName and
        /// UseBaseAnimation becomes IsAnimationABaseName. Each call builds a new info object.
        /// </summary>
        public Manticore.Objects.System.DynamicStateInfo ToDynamicStateInfo()
        {
            return new Manticore.Objects.System.DynamicStateInfo { StateName = mStateName, Script = mScript, AnimationName = mAnimationToPlay, IsAnimationABaseName = mUseBaseAnimation, KillOnAnimationFinish = mKillEntityOnAnimFinish };
        }
     
        [XmlAttribute("Name")]
        public string StateName
        {
            get { return mStateName; }
            set { mStateName = value; }
        }

        [XmlElement("Animation")]
        public string AnimationToPlay
        {
            get { return mAnimationToPlay; }
            set { mAnimationToPlay = value; }
        }

        [XmlElement("UseBaseAnim")]
        public bool UseBaseAnimation
        {
            get { return mUseBaseAnimation; }
            set { mUseBaseAnimation = value; }
        }

        [XmlElement("Script")]
        public string Script
        {
            get { return mScript; }
            set { mScript = value; }
        }

        [XmlElement("KillOnAnimFinish")]
        public bool KillOnAnimationFinish
        {
            get { return mKillEntityOnAnimFinish; }
            set { mKillEntityOnAnimFinish = value; }
        }
    }
}
