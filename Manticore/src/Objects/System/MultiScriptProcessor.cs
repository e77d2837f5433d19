using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Manticore.Objects;

namespace Manticore.Objects.System
{
    #region ScriptProcessorEx

    /// <summary>
    /// The MultiScriptProcessor allows for multiple scripts to be processed via a general
    /// set of dedicated processors so that one processor does not become overloaded with
    /// more than one script
    /// </summary>
    public class MultiScriptProcessor
    {
        /// <summary>
        /// The default amount of processors
        /// </summary>
        private const int DefaultProcessorCount = 8;

        /// <summary>
        /// The host is stored as a handle and resolved again when dequeued, so an entity removed in
        /// the meantime is looked up afresh.
        /// </summary>
        private struct QueuedScript
        {
            public string Script;
            public bool Continuous;
            public EntityHandle CustomHostHandle;
            public bool HasCustomHost;
            public string RunSpaceInitializer;
        }

        /// <summary>
        /// Default constructor to initialize all processors
        /// </summary>
        public MultiScriptProcessor()
        {
            Initialize();
        }

        private void Initialize()
        {
            mFlushed = false;

            mActiveProcessors = new List<ScriptProcessor>();
            mIdleProcessors = new List<ScriptProcessor>();
            mQueuedScripts = new Queue<QueuedScript>();

            ManticoreEngine.Logger.LogMessage(string.Format("Initializing GSP with {0} processors", MultiScriptProcessor.DefaultProcessorCount));

            for (int i = 0; i < MultiScriptProcessor.DefaultProcessorCount; i++)
            {
                // The pool is fixed at eight; once all are busy, new scripts are queued.
                mIdleProcessors.Add(new ScriptProcessor(null));
            }
        }

        /// <summary>
        /// Kills all processors
        /// </summary>
        /// <remarks>
        /// Used to erase NPCs from that last level
        /// </remarks>
        public void FlushProcessors()
        {
            for (int i = 0; i < mActiveProcessors.Count; i--, i++ )
            {
                mActiveProcessors[i].Kill();
                IdleProcessor(mActiveProcessors[i]);
            }

            // Queued scripts are dropped along with the running ones.
            mQueuedScripts.Clear();

            // This makes the current Update pass stop walking the active list.
            mFlushed = true;
        }

        /// <summary>
        /// Idles a processor so that it may be used again
        /// </summary>
        /// <param name="sp"></param>
        private void IdleProcessor(ScriptProcessor sp)
        {
            mActiveProcessors.Remove(sp);
            mIdleProcessors.Add(sp);
            // Clearing the host keeps an idle processor from holding on to an entity.
            sp.Host = null;
        }

        /// <summary>
        /// Activates a processor so that it can be utilized for processing
        /// </summary>
        /// <param name="sp"></param>
        private void ActivateProcessor(ScriptProcessor sp)
        {
            if (mIdleProcessors.Contains(sp))
            {
                mIdleProcessors.Remove(sp);
                mActiveProcessors.Add(sp);
            }
        }

        private ScriptProcessor GetIdleProcessor()
        {
            if (mIdleProcessors.Count > 0)
            {
                // The processor stays in the idle list until ActivateProcessor moves it.
                return mIdleProcessors[0];
            }

            return null;
        }

        /// <summary>
        /// Loads a script into a processor
        /// </summary>
        /// <param name="script"></param>
        public void LoadScript(string script, bool continuous, BaseEntity customHost, string rsi)
        {
            // Check if we have any idle processors to take care of script
            if (mIdleProcessors.Count > 0)
            {
                if (continuous)
                {
                    ManticoreEngine.Logger.LogWarning("Loading a CONTINUOUS script into GSP!");
                }

                ScriptProcessor sp = GetIdleProcessor();
                
                if (string.IsNullOrEmpty(rsi))
                {
                    sp.LoadScript(script, continuous, customHost);
                }
                else
                {
                    // Run space initializer
                    ScriptRunspace rs = sp.LoadScriptEx(script, continuous, customHost);
                    // The initializer is "name=value" entries separated by ';'. Entries with no
                    // '=', an empty name or an empty value are skipped, and the value keeps any
                    // later '='. For example, "a=1;b;c=x=y" sets a to "1" and c to "x=y".
                    ParseRSI(rs, rsi);
                }

                ActivateProcessor(sp);
            }
            else
            {
                // Empty scripts are dropped rather than queued when the pool is full.
                if (script.Length > 0)
                {
                    // script[0] is the first character, not the first line.
                    ManticoreEngine.Logger.LogWarning(string.Format("Unable to load script into GSP; First line: {0}\nbecause all processors are busy.  Queuing...", script[0]));

                    QueuedScript queueScript = new QueuedScript();
                    queueScript.Script = script;
                    queueScript.Continuous = continuous;
                    // The host is read here when one is given; a null customHost is queued without one.
                    queueScript.HasCustomHost = customHost != null;
                    if (customHost != null)
                    {
                        queueScript.CustomHostHandle = customHost.Handle;
                    }
                    queueScript.RunSpaceInitializer = rsi;

                    mQueuedScripts.Enqueue(queueScript);
                }
                else
                {
                    ManticoreEngine.Logger.LogWarning("Unable to load script into GSP because all processors are busy and script is also empty.");
                }
            }
        }

        private void ParseRSI(ScriptRunspace rs, string rsi)
        {
            string[] parts = rsi.Split(';');

            if (parts.Length > 0)
            {
                for (int i = 0; i < parts.Length; ++i)
                {
                    string s = parts[i];
                    int sepIdx = s.IndexOf('=');

                    if ((sepIdx > 0) && (sepIdx < s.Length - 1))
                    {
                        // Entry contains name and value

                        string name = s.Substring(0, sepIdx);
                        string val = s.Substring(sepIdx + 1);

                        rs.SetVariable(name, val);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the specified game time.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < mActiveProcessors.Count; ++i)
            {
                mActiveProcessors[i].Update(gameTime);

                // A flush during a processor's update changes the lists, so the pass stops and the
                // flag is cleared.
                if (!mFlushed)
                {
                    if (!mActiveProcessors[i].ScriptRunning)
                    {
                        IdleProcessor(mActiveProcessors[i]);
                        // The removal shifts later entries down, so the index steps back to avoid
                        // skipping one.
                        i--;
                    }
                }
                else
                {
                    mFlushed = false;
                    break;
                }
            }

            // Load up any extra scripts that were queued
            if (mQueuedScripts.Count > 0 && mIdleProcessors.Count > 0)
            {
                // At most one queued script is started per update.
                QueuedScript qs = mQueuedScripts.Dequeue();

                if (string.IsNullOrEmpty(qs.RunSpaceInitializer))
                {
                    LoadScript(qs.Script, qs.Continuous, qs.HasCustomHost ? qs.CustomHostHandle.GetEntity() : null, null);
                }
                else
                {
                    LoadScript(qs.Script, qs.Continuous, qs.HasCustomHost ? qs.CustomHostHandle.GetEntity() : null, qs.RunSpaceInitializer);
                }
            }
        }

        #region Member Variables
        private List<ScriptProcessor> mActiveProcessors;
        private List<ScriptProcessor> mIdleProcessors;
        private Queue<QueuedScript> mQueuedScripts;
        private bool mFlushed;
        #endregion
    }
    #endregion
}
