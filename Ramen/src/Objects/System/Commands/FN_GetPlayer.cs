/*
 * Script command "GetPlayer" that finds the player entity whose PlayerId matches an integer
 * argument. It writes that entity's Name into the runspace variable named by the second argument.
 * Execute scans the entries of ManticoreEngine.GOM.Players; when no id matches, it logs and
 * returns Incomplete.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Manticore.Objects.System;
using Manticore;
using Manticore.Objects;
using Ramen;
using Ramen.Objects;

namespace Ramen.Objects.System.Commands
{
	public class FN_GetPlayer : Manticore.Objects.System.ICommand
	{
		private readonly string[] mDesc = new string[] { "GetPlayer [player id], [out var]",
														"The id of the player [0-3]",
														"The name of the local variable to write the name to" };

		public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
		{
			hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;

			int playerId = args[0].IntegerOrPropertyValue;
			// RawStringValue is read, so the variable name is taken as written rather than
			// resolved as a property.
			string outVar = args[1].RawStringValue;

			PlayerEntity ent = null;

			for (int i = 0; i < ManticoreEngine.GOM.Players.Count; i++)
			{
				// The loop does not break, so if two players shared an id, the later one in the
				// list would be used.
				if ((ManticoreEngine.GOM.Players[i] as PlayerEntity).PlayerId == playerId)
				{
					ent = ManticoreEngine.GOM.Players[i] as PlayerEntity;
				}
			}

			if (ent != null)
			{
				// The variable goes into the calling processor's runspace, where later script
				// lines can read the player's name.
				hostProcessor.Runspace.SetVariable(outVar, ent.Name);

				return ScriptCommandDispatcher.Result.Success;
			}

			ManticoreEngine.Logger.LogScript(CommandName, "INCOMPLETE", "Could not find player by id: " + playerId);
			return ScriptCommandDispatcher.Result.Incomplete;
		}

		public bool IsValidSyntax(Variable[] args)
		{
			if (args.Length != 2)
			{
				return false;
			}

			if (!args[0].ContainsIntegerOrProperty)
			{
				ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Player ID' was not valid");
				return false;
			}

			if (!args[1].ContainsStringOrProperty)
			{
				ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Parameter: 'Out Var' was not valid");
				return false;
			}

			return true;
		}

		public string CommandName
		{
			get { return "GetPlayer"; }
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
