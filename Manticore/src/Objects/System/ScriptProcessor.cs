using System;
using System.Collections.Generic;
using System.Linq;

using CoreData2D;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Manticore.Objects.System
{
	/// <summary>
	/// Runs one preprocessed script for a host entity, a few lines per Update call, until a command
	/// yields, exits, restarts or fails. Commands steer the cursor by setting NextCursorAction
	/// before returning.
	/// </summary>
	public class ScriptProcessor
	{
		private BaseEntity mHost;

		/// <summary>
		/// Turning the cache on lazily creates the dictionary, so IsScriptCached never touches a
		/// null map once the flag is true.
		/// </summary>
		public bool EnableCache { get { return mEnableScriptCache; } set { mEnableScriptCache = value; if (value && mScriptCache == null) { mScriptCache = new Dictionary<string, List<ProcessedLine>>(); } } }
		private bool mEnableScriptCache;
		private Dictionary<string, List<ProcessedLine>> mScriptCache;

		private ScriptRunspace mCurrentRunspace;
		private List<ProcessedLine> mCurrentScript;
		private GameTime mLastGameTime;
		private bool mScriptIsRunning;
		private bool mContinuousLoop;
		private bool mRunOnceTriggered;
		/// <summary>
		/// mYieldCursor is -1 when not yielded; any other value is the line to resume on at the
		/// next Update.
		/// </summary>
		private int mCurrentCursor, mYieldCursor;
		private CursorAction mCursorAction;

		public ScriptProcessor()
		{
			mHost = null;
			mCurrentScript = null;
			mCurrentCursor = -1;
			mScriptIsRunning = false;
			mContinuousLoop = false;
			mRunOnceTriggered = false;
			mCursorAction = CursorAction.Undetermined;
		}

		public ScriptProcessor(BaseEntity host)
			: this()
		{
			mHost = host;

			if(mHost != null)
			{
				// Caching is only enabled when a host is given; the parameterless constructor
				// leaves it off with no dictionary.
				mEnableScriptCache = true;
				mScriptCache = new Dictionary<string, List<ProcessedLine>>();
			}
		}

		private bool IsScriptCached(string scriptName)
		{
			// Anonymous scripts (null or empty name) are never cached, so each load reparses them.
			return mEnableScriptCache && !String.IsNullOrEmpty(scriptName) && mScriptCache.ContainsKey(scriptName);
		}

		/// <summary>
		/// After Kill the host is null, so a later load needs a custom host or Host set again
		/// before lines resolve "this".
		/// </summary>
		public void Kill()
		{
			mScriptIsRunning = false;
			mHost = null;

			// The list is cleared only when no cache entry shares the same list instance.
			if(mCurrentScript != null && (mScriptCache == null || !mScriptCache.ContainsValue(mCurrentScript)))
				mCurrentScript.Clear();

			mCurrentScript = null;
		}

		public void LoadScript(string scriptName, string script, bool continuous)
		{
			// A running script must finish or be killed first; the new load is dropped, not
			// queued.
			if(mScriptIsRunning)
			{
				Manticore.ManticoreEngine.Logger.LogWarning("Unable to load script because one is already running");
				return;
			}
			if(script != null && script.Length > 0)
			{
				// A fresh runspace per load means variables never carry over between loads, even
				// of a cached script.
				mCurrentRunspace = new ScriptRunspace();

				if(IsScriptCached(scriptName))
				{
					mCurrentScript = mScriptCache[scriptName];
				}
				else
				{
					// Preprocessing runs before the runspace is used by ProcessedLine, which
					// resolves $variables against mCurrentRunspace; it must already exist here.
					mCurrentScript = PreprocessScript(script);

					if(mEnableScriptCache && !String.IsNullOrEmpty(scriptName))
					{
						// A failed parse stores null under the name, so later loads of that name
						// reuse the null and report errors without reparsing.
						mScriptCache.Add(scriptName, mCurrentScript);
					}
				}

				if(mCurrentScript == null)
				{
					Manticore.ManticoreEngine.Logger.LogError("Could not execute script: Errors in script");
					return;
				}
				// ReplayScript sets running state, then the loop flag is applied; a null script
				// returns earlier and leaves both untouched.
				ReplayScript();
				mContinuousLoop = continuous;
			}
		}

		public void LoadScript(string script, bool continuous)
		{
			LoadScript(null, script, continuous);
		}

		public void LoadScript(string script, bool continuous, BaseEntity customHost)
		{
			mHost = customHost;
			LoadScript(null, script, continuous);
		}

		public ScriptRunspace LoadScriptEx(string script, bool continuous, BaseEntity customHost)
		{
			mHost = customHost;
			// Returns the runspace just created, or the previous one if the load was refused or
			// the script was empty.
			LoadScript(script, continuous);

			return mCurrentRunspace;
		}

		public void ReplayScript()
		{
			mCurrentCursor = 0;
			// Also clears any pending yield, so replay always starts at line 0.
			mYieldCursor = -1;  //disables the yield
			mScriptIsRunning = true;
			mRunOnceTriggered = false;
			mCursorAction = CursorAction.Undetermined;
		}

		public enum CursorAction
		{
			Undetermined = 0,
			DontAdvance,
			Advance,
			Exit,				//don't wait until the end, exit the script immediately
			Yield,
			UseAlternate,
			UseEnd,
			Restart,
		}

		/// <summary>
		/// Reset to Undetermined after each executed line; a command that never sets it triggers
		/// the default advance with a warning.
		/// </summary>
		public CursorAction NextCursorAction { get { return mCursorAction; } set { mCursorAction = value; } }

		public ScriptRunspace Runspace { get { return mCurrentRunspace; } }

		public bool RunOnceTriggered { get { return mRunOnceTriggered; } set { mRunOnceTriggered = value; } }

		public GameTime LastGameTime { get { return mLastGameTime; } }

		public bool ScriptRunning { get { return mScriptIsRunning; } }

		public bool IsContinuous { get { return mContinuousLoop; } set { mContinuousLoop = value; } }

		public BaseEntity Host { get { return mHost; } set { mHost = value; } }

		/// <summary>
		/// Only valid while a line is executing; with the cursor at -1 or past the end this indexes
		/// out of range.
		/// </summary>
		public ProcessedLine CurrentLine { get { return mCurrentScript[mCurrentCursor]; } }

		/// <summary>
		/// Returns null on unbalanced ELSE/ENDIF or a parse exception. Blank lines are dropped
		/// first, so LineNumber, AlternateLineNumber and EndLineNumber index the processed list,
		/// not the raw text.
		/// </summary>
		protected List<ProcessedLine> PreprocessScript(string rawScript)
		{
			try
			{
				bool isValid = true;

				//start by breaking it into lines
				string[] lines = rawScript.Split('\n');
				List<ProcessedLine> processed = new List<ProcessedLine>(lines.Length);

				//This will break each line into a meaningful command with any args, storing this in the resulting list
				for(int i = 0; i < lines.Length; i++)
				{
					string s = lines[i];

					if(s.Trim().Length <= 0)
						continue;  //skip the newline commands

					ProcessedLine pl = new ProcessedLine(s, this);
					processed.Add(pl);
				}

				//This should go through the commands and label any conditional statements with their location in the script (i.e. Where the ELSE and ENDIF locations are), so it can jump with ease
				Stack<ProcessedLine> ifStack = new Stack<ProcessedLine>();
				for(int i = 0; i < processed.Count; i++)
				{
					string command = processed[i].Command;

					processed[i].LineNumber = i;

					if(String.Equals(command, "IF", StringComparison.CurrentCultureIgnoreCase))
					{
						ifStack.Push(processed[i]);
					}
					else if(String.Equals(command, "ELSE", StringComparison.CurrentCultureIgnoreCase))
					{
						// Peek runs before the Count test, so an ELSE with nothing open throws and
						// is reported through the catch below.
						ProcessedLine peekedLine = ifStack.Peek();

						if(ifStack.Count > 0 && (
							String.Equals(peekedLine.Command, "IF", StringComparison.CurrentCultureIgnoreCase) ||
							String.Equals(peekedLine.Command, "IFANIMATIONCOMPLETE", StringComparison.CurrentCultureIgnoreCase))
							&& peekedLine.AlternateLineNumber == -1)
						{
							// ELSE does not pop; the IF stays open so its ENDIF still finds it. A
							// second ELSE for the same IF fails the AlternateLineNumber == -1
							// test.
							peekedLine.AlternateLineNumber = i;
							continue;
						}

						ProcessedLine pl = peekedLine;
						Manticore.ManticoreEngine.Logger.LogError(String.Format("Script Error: ELSE without IF on line: {0} - {1}", pl.LineNumber, pl.OriginalLine));
						isValid = false;
						break;
					}
					else if(String.Equals(command, "ENDIF", StringComparison.CurrentCultureIgnoreCase))
					{
						ProcessedLine peekedLine = ifStack.Peek();

						if(ifStack.Count > 0 && String.Equals(peekedLine.Command, "IF", StringComparison.CurrentCultureIgnoreCase) && peekedLine.EndLineNumber == -1)
						{
							ProcessedLine popped = ifStack.Pop();
							popped.EndLineNumber = i;
							// The ELSE line jumps here too, so a true IF skips the ELSE branch.
							if(popped.AlternateLineNumber != -1)
								processed[popped.AlternateLineNumber].EndLineNumber = i;
							continue;
						}

						ProcessedLine pl = peekedLine;
						Manticore.ManticoreEngine.Logger.LogError(String.Format("Script Error: ENDIF without IF on line: {0} - {1}", pl.LineNumber, pl.OriginalLine));
						isValid = false;
						break;
					}
					else if(String.Equals(command, "RUNONCE", StringComparison.CurrentCultureIgnoreCase))
					{
						ifStack.Push(processed[i]);
					}
					else if(String.Equals(command, "ENDRUNONCE", StringComparison.CurrentCultureIgnoreCase))
					{
						ProcessedLine peekedLine = ifStack.Peek();

						if(ifStack.Count > 0 && String.Equals(peekedLine.Command, "RUNONCE", StringComparison.CurrentCultureIgnoreCase) && peekedLine.EndLineNumber == -1)
						{
							ProcessedLine popped = ifStack.Pop();
							popped.EndLineNumber = i;
							continue;
						}

					}
					else if(String.Equals(command, "IFANIMATIONCOMPLETE", StringComparison.CurrentCultureIgnoreCase))
					{
						ifStack.Push(processed[i]);
					}
					else if(String.Equals(command, "ENDIFANIMATIONCOMPLETE", StringComparison.CurrentCultureIgnoreCase))
					{
						ProcessedLine peekedLine = ifStack.Peek();
						if(ifStack.Count > 0 && String.Equals(peekedLine.Command, "IFANIMATIONCOMPLETE", StringComparison.CurrentCultureIgnoreCase) && peekedLine.EndLineNumber == -1)
						{
							ProcessedLine popped = ifStack.Pop();
							popped.EndLineNumber = i;
							if(popped.AlternateLineNumber != -1)
								processed[popped.AlternateLineNumber].EndLineNumber = i;
							continue;
						}

					}
					else if(String.Equals(command, "ATRANDOM", StringComparison.CurrentCultureIgnoreCase))
					{
						ifStack.Push(processed[i]);
					}
					else if(String.Equals(command, "ENDATRANDOM", StringComparison.CurrentCultureIgnoreCase))
					{
						ProcessedLine peekedLine = ifStack.Peek();
						if(ifStack.Count > 0 && String.Equals(peekedLine.Command, "ATRANDOM", StringComparison.CurrentCultureIgnoreCase) && peekedLine.EndLineNumber == -1)
						{
							ProcessedLine popped = ifStack.Pop();
							popped.EndLineNumber = i;
							continue;
						}
					}
					else if(String.Equals(command, "EVERY", StringComparison.CurrentCultureIgnoreCase))
					{
						ifStack.Push(processed[i]);
					}
					else if(String.Equals(command, "ENDEVERY", StringComparison.CurrentCultureIgnoreCase))
					{
						ProcessedLine peekedLine = ifStack.Peek();
						if(ifStack.Count > 0 && String.Equals(peekedLine.Command, "EVERY", StringComparison.CurrentCultureIgnoreCase) && peekedLine.EndLineNumber == -1)
						{
							ProcessedLine popped = ifStack.Pop();
							popped.EndLineNumber = i;
							continue;
						}

					}
					else if(String.Equals(command, "IFONGROUND", StringComparison.CurrentCultureIgnoreCase))
					{
						ifStack.Push(processed[i]);
					}
					else if(String.Equals(command, "ENDIFONGROUND", StringComparison.CurrentCultureIgnoreCase))
					{
						ProcessedLine peekedLine = ifStack.Peek();
						if(ifStack.Count > 0 && String.Equals(peekedLine.Command, "IFONGROUND", StringComparison.CurrentCultureIgnoreCase) && peekedLine.EndLineNumber == -1)
						{
							ProcessedLine popped = ifStack.Pop();
							popped.EndLineNumber = i;
							continue;
						}
					}
				}

				// Only a leftover IF is logged by line here; any block still open makes the
				// script invalid.
				if(ifStack.Count > 0)
				{
					ProcessedLine peek = ifStack.Peek();
					if(String.Equals(peek.Command, "IF", StringComparison.CurrentCultureIgnoreCase))
						Manticore.ManticoreEngine.Logger.LogError(String.Format("Script Error: IF without ENDIF on line: {0} - {1}", peek.LineNumber, peek.OriginalLine));
					Manticore.ManticoreEngine.Logger.LogError("There were errors in the script");
					return null;
				}
				else
				{
					// Mismatch errors with the stack empty are handled here; with blocks still
					// open the branch above returns null.
					if(!isValid)
					{
						Manticore.ManticoreEngine.Logger.LogError("There were errors in the script");
						return null;
					}
				}
				return processed;
			}
			catch(Exception e)
			{
				Manticore.ManticoreEngine.Logger.LogError("Fatal Script Preprocessor Error: " + e.Message);
				return null;
			}
		}

		private ScriptCommandDispatcher.Result ExecuteLine(ProcessedLine line)
		{
			// Commands are looked up by name on each execution, never bound at preprocess time.
			ICommand cmd = Manticore.ManticoreEngine.ScriptDispatcher.FindCommand(line.Command);
			if(cmd != null)
				return cmd.Execute(this, line.Args);
			else
			{
				Manticore.ManticoreEngine.Logger.LogScript(line.Command, "UNAVAILABLE", "No such command");
				return ScriptCommandDispatcher.Result.Unavailable;
			}
		}

		public void Update(GameTime gameTime)
		{
			mLastGameTime = gameTime;
			if(mScriptIsRunning)
			{
				bool go = true;

				try
				{
					//Go through all the lines and execute them each update
					while(go && mCurrentScript != null)
					{
						// A cursor moved past the end (e.g. by Advance on the last line) falls to
						// the end-of-script branch instead of indexing.
						if(mCurrentCursor > -1 && mCurrentCursor < mCurrentScript.Count)  //keep this in otherwise a yield to the end will cause a crash
						{
							//Apparently this script is yielded
							if(mYieldCursor != -1)
							{
								// A resumed yield overrides the cursor once; the Yield case keeps
								// it set until another action clears it.
								mCurrentCursor = mYieldCursor;  //resume where we left off
							}

							ProcessedLine line = mCurrentScript[mCurrentCursor];
							ScriptCommandDispatcher.Result r = ExecuteLine(line);

							// Any result other than Success or Incomplete stops the script for
							// good; there is no retry.
							if(r == ScriptCommandDispatcher.Result.Success || r == ScriptCommandDispatcher.Result.Incomplete)
							{

								switch(mCursorAction)
								{
									case CursorAction.Advance:			//they're telling us to move forward one
										mYieldCursor = -1;
										mCurrentCursor++;
										break;
									case CursorAction.Exit:				//quit the scripte immediately
										mCurrentCursor = -1;
										mYieldCursor = -1;
										go = false;
										break;
									case CursorAction.Yield:			//stop this round of execution and resume here next update
										mYieldCursor = mCurrentCursor;
										go = false;
										break;
									// Restart ends this update, so the script reruns from line 0
									// next frame rather than looping within one frame.
									case CursorAction.Restart:			//go back to the beginning and run thy self again
										mCurrentCursor = 0;
										mYieldCursor = -1;
										go = false;
										break;
									// Resumes on the line after the ELSE, so the ELSE (which skips to
									// the ENDIF) does not run; without an ELSE it jumps to the ENDIF.
									case CursorAction.UseAlternate:	//this is for conditional commands, such as IF
										mYieldCursor = -1;
										if(line.AlternateLineNumber != -1)
											mCurrentCursor = line.AlternateLineNumber + 1;
										else
										{
											if(line.EndLineNumber != -1)
												mCurrentCursor = line.EndLineNumber;
											else
												throw new NPException("Unable to determine next position, missing ELSE and ENDIF");
										}
										break;
									case CursorAction.UseEnd:
										if(line.EndLineNumber != -1)
										{
											mYieldCursor = -1;
											mCurrentCursor = line.EndLineNumber;
										}
										else
											throw new NPException("Unable to determine next position, missing END target");
										break;
									// Leaves both cursors as they are and ends this update, so the
									// same line reruns next update unless it changes the action.
									case CursorAction.DontAdvance:		//keep here next round
										go = false;
										break;
									default:							//brobably a mistake
										Manticore.ManticoreEngine.Logger.LogWarning(String.Format("Command: {0} did not specify next position, advancing by default", line.OriginalLine));
										mYieldCursor = -1;
										mCurrentCursor++;
										break;
								}
								mCursorAction = CursorAction.Undetermined;

							}
							else
							{
								Manticore.ManticoreEngine.Logger.LogError(String.Format("Script failed to execute on line: {0}", line.OriginalLine));
								go = false;
								mScriptIsRunning = false;
							}
						}
						else
						{
							//reached the end of the script
							if(mCurrentCursor >= mCurrentScript.Count - 1 && mContinuousLoop)
							{
								mCurrentCursor = 0;
								go = false;
							}
							else
							{
								go = false;
								mScriptIsRunning = false;
							}
						}
					}	//while
				}
				catch(Exception e)
				{
					Manticore.ManticoreEngine.Logger.LogError("Script Runtime Error: " + e.Message);
					mScriptIsRunning = false;
				}
			}
		}
	}
}
