/*
 * Script command that spawns a particle emitter at a given position from a named set of emitter
 * settings. Execute looks the lowercased name up in Globals.PTL and builds a ParticleBag or a
 * plain ParticleEmitter from the settings. It then hands the emitter to ParticlePoolManager.
 * Settings with no particle pool name are treated as an unknown name and reported as Incomplete.
 * IsValidSyntax checks for three arguments: a string or property, then two integers or properties.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Manticore;
using Manticore.Objects;
using Manticore.Objects.System;

namespace Ramen.Objects.System.Commands
{
    public class FN_CreateEmitter : ICommand
    {
        /// <summary>
        /// The first entry is the usage line; the rest describe each parameter in order.
        /// </summary>
        readonly string[] mDesc = { "CreateEmitter [emitter name], [x component], [y component]",
                                    "The name of emitter to create",
                                    "The X position",
                                    "The Y position" };

        public FN_CreateEmitter() { }

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The cursor is told to advance before any check, so the script moves on even when the
            // emitter can't be created.
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

            // Execute reads args[0] to args[2] directly, so it relies on the three arguments
            // IsValidSyntax checks for.
            string emitterName = args[0].StringOrPropertyValue;
            int x = args[1].IntegerOrPropertyValue;
            int y = args[2].IntegerOrPropertyValue;

            ParticleEmitter.EmitterSettings settings = GetPESetting(emitterName.ToLower());
            if (settings.ParticlePoolName != null)
            {
                ParticleEmitter tempEmitter;
                if (settings.IsParticleBag == false)
                {
                    tempEmitter = new ParticleEmitter(new Vector2(x, y), settings);
                }
                else
                {
                    tempEmitter = new ParticleBag(new Vector2(x, y), settings);
                    
                }
                
                ParticlePoolManager.Instance().AddEmitter(tempEmitter);
                return ScriptCommandDispatcher.Result.Success;
            }

            ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", String.Format("{0} was not a valid emitter name", emitterName));
            return ScriptCommandDispatcher.Result.Incomplete;
        }

        ParticleEmitter.EmitterSettings GetPESetting(string settingsName)
        {
            ParticleEmitterXML pe = Globals.PTL.Find(settingsName);
            return pe.ToEmitterSettings();
        }
        public bool IsValidSyntax(Variable[] args)
        {
            // A wrong count fails without a log entry, while each type check below logs which
            // parameter failed.
            if (args.Length != 3)
            {
                return false;
            }

            if (!args[0].ContainsStringOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Emitter Name' was not valid");
                return false;
            }

            if (!args[1].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'X Component' was not valid");
                return false;
            }

            if (!args[2].ContainsIntegerOrProperty)
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Y Component' was not valid");
                return false;
            }

            return true;
        }

        public string CommandName
        {
            get { return "CreateEmitter"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            get { return ScriptCommandDispatcher.CmdType.Function; }
        }
    }
}
