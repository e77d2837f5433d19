/*
 * Script command "Emote" that takes an entity name and an emotion name and makes that entity
 * emote. IsValidSyntax requires exactly two string-or-property arguments. Execute then parses the
 * emotion against Emotion.EmotionType, looks up the entity by name and calls Emote on it. A bad
 * emotion name or a missing host is logged and returns Incomplete instead of Success.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Manticore.Objects.System;
using Manticore;
using Ramen.Objects;

namespace Ramen.Objects.System.Commands
{
	public class FN_Emote : Manticore.Objects.System.ICommand
	{
		/// <summary>
		/// The first entry is the usage line and the rest describe the parameters in order; the
		/// last lists sample emotion names.
		/// </summary>
		private string[] mDesc = new string[] { "Emote [Entity name], [Emote Name]",
												"Entity to emote",
												"Stunned, Sleep" };

		public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
		{
			// This is set before any early return, so the script moves on even when the command
			// ends Incomplete.
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

			string hostName = args[0].StringOrPropertyValue;

			Emotion.EmotionType emotion = Emotion.EmotionType.None;

			try
			{
				// ignoreCase is true, so "sleep" and "SLEEP" both match; an unknown name throws
				// the ArgumentException caught below.
				emotion = (Emotion.EmotionType)Enum.Parse(typeof(Emotion.EmotionType), args[1].StringOrPropertyValue, true);
			}
			catch (ArgumentException)
			{
				ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", string.Format("{0} is not a valid emotion", args[1].StringOrPropertyValue));
				return ScriptCommandDispatcher.Result.Incomplete;
			}

			// The 'as' cast also yields null when the entity found is not a GameObject, and that
			// case takes the same Incomplete path.
			GameObject host = ManticoreEngine.EntityManager[hostName] as GameObject;

			if (host == null)
			{
				ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find the host: " + hostName);
				return ScriptCommandDispatcher.Result.Incomplete;
			}

			ManticoreEngine.Logger.LogMessage(string.Format("Emote: {0} is now feeling: {1}", host.Name, emotion));
			host.Emote(emotion);

			return ScriptCommandDispatcher.Result.Success;
		}

		public bool IsValidSyntax(Variable[] args)
		{
			// A wrong argument count fails without logging, unlike the per-parameter checks below.
			if (args.Length != 2)
			{
				return false;
			}

			if (!args[0].ContainsStringOrProperty)
			{
				ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Entity Name' was not valid");
				return false;
			}

			if (!args[1].ContainsStringOrProperty)
			{
				ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Emote Name' was not valid");
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "Emote"; }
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
