/*
 * Turns one line of script text into a command name and an array of Variable arguments when it is
 * constructed. ParseLine splits the text into tokens, and ResolveLine picks a Variable kind for
 * each token from its first character. The jump targets stay -1 until
 * ScriptProcessor.PreprocessScript fills them in; that method also catches the exceptions thrown
 * here and rejects the whole script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Manticore;

namespace Manticore.Objects.System
{
	public class ProcessedLine
	{
		private string mCommand;
		private string mOriginalLine;
		private Variable[] mVars;
		private ScriptProcessor mSP;
		/// <summary>
		/// All three start at -1, meaning unset. LineNumber is the index in the preprocessed list,
		/// where blank lines are already dropped; AlternateLine marks the matching ELSE and EndLine
		/// the closing end marker.
		/// </summary>
		private int mThisLine, mAlternateLine, mEndLine;

		public ProcessedLine(string line, ScriptProcessor sp)
		{
			mOriginalLine = line;
			mSP = sp;
			mThisLine = mAlternateLine = mEndLine = -1;
			mVars = ResolveLine(ParseLine(line));
		}

		public Variable[] Args { get { return mVars; } }

		public string Command { get { return mCommand; } }

		public string OriginalLine { get { return mOriginalLine; } }

		public int LineNumber { get { return mThisLine; } set { mThisLine = value; } }
		public int AlternateLineNumber { get { return mAlternateLine; } set { mAlternateLine = value; } }
		public int EndLineNumber { get { return mEndLine; } set { mEndLine = value; } }

		/// <summary>
		/// True for any block opener whose end was found, and for an ELSE inside an IF that closed.
		/// </summary>
		public bool IsConditional { get { return mAlternateLine != -1 || mEndLine != -1; } }



		private Variable ResolveStringLiteral(string token)
		{
			//Strip quotes if needed, then yield a simple non-dynamic variable
			if(token.Length >= 2)
			{
				// Drops the first and last characters, so "hi there" with its quotes becomes hi
				// there; a lone quote character is kept as it is.
				token = token.Substring(1, token.Length - 2);
			}

			return new Variable(token, false, null);
		}
		private Variable ResolveIntegerLiteral(string token)
		{
			int val = 0;
			if(XBoxSimpleTypeHelpers.Int32.TryParse(token, out val))
			{
				return new Variable(val);
			}
			else
			{
				throw new Exception(String.Format("Type mismatch; Cannot convert {0} to Integer", token));
			}
		}
		private Variable ResolvePropertyParts(string token)
		{
			string host, property;
			GetPropertyParts(token, out host, out property);

			// 'this' in the host position becomes the name of the bound entity, so %this.Health
			// reads the host's own Health.
			if(String.Equals(host, "this", StringComparison.CurrentCultureIgnoreCase))
			{
				host = mSP.Host.Script_EntityID.GetEntity().Name;
			}

			return new Variable(host, property);
		}
		private void GetPropertyParts(string token, out string host, out string property)
		{
			int splitPos = token.IndexOf(".");

			// Index 0 is the leading %, so the dot must sit at index 2 or later: %door.Open gives
			// host door and property Open, while %.Open throws.
			if(splitPos > 1)
			{
				host = token.Substring(1, splitPos - 1);
				if(splitPos <= token.Length - 1)
				{
					property = token.Substring(splitPos + 1);
					return;
				}
			}
			throw new Exception(String.Format("Syntax error; Unable to resolve property-get: {0}", token));
		}
		private Variable ResolveVariableReference(string token)
		{
			string identifier = GetVariableName(token);
			if(mSP.Runspace.VariableExists(identifier))
			{
				return mSP.Runspace[identifier];
			}
			return null;
		}
		private string GetVariableName(string token)
		{
			return token.Substring(1);
		}

		protected string[] ParseLine(string line)
		{
			List<string> pieces = new List<string>();

			line = line.Trim();

			int firstSplit = line.IndexOf(' ');
			if(firstSplit == -1 && line.Length > 0)
			{
				//aha! there is only one command.
				return new string[] { line };
			}
			else if(line.Length == 0)
			{
				return null;
			}
			pieces.Add(line.Substring(0, firstSplit).Trim());
			line = line.Substring(firstSplit).Trim();

			// Outside quotes, spaces are dropped and commas end a token, so SET $x, "a, b" yields
			// SET, $x and "a, b", with its quotes kept.
			bool inQuote = false;
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < line.Length; i++)
			{
				char c = line[i];



				if(c == '"')
				{
					if(inQuote)
					{
						// A closing quote ends the token at once, so any text after it becomes a
						// separate token.
						inQuote = false;
						sb.Append(c);
						pieces.Add(sb.ToString());
						sb = new StringBuilder();
					}
					else
					{
						inQuote = true;
						sb.Append(c);
					}
				}
				else if(c == ',')
				{
					if(inQuote)
					{
						sb.Append(c);
					}
					else
					{
						if(sb.Length > 0)
						{
							pieces.Add(sb.ToString());
							sb = new StringBuilder();
						}
					}
				}
				else if(c == ' ' && !inQuote)
				{
					//do nothing here
				}
				else
				{
					sb.Append(c);
				}
			}
			if(sb.Length > 0)
			{
				pieces.Add(sb.ToString());
			}



			return pieces.ToArray();
		}

		private Variable[] ResolveLine(string[] inputArgs)
		{
			List<Variable> varList = new List<Variable>(inputArgs.Length);
			bool foundCmd = false;
			bool inQuote = false;

			string cmdRaw = inputArgs[0];
			cmdRaw = cmdRaw.Trim();

			mCommand = cmdRaw;

			// Index 0 is the command and is skipped through foundCmd. Each other token is tested
			// for $, then a quote, then a digit or minus, then %, then 'this'. A $ token is stored
			// as written, and that text is the name the runspace is asked for at read time.
			for(int i = 0; i < inputArgs.Length; i++)
			{
				string token = inputArgs[i];

				if(!foundCmd)  //not sure if we need to worry about quotes here...
				{
					foundCmd = true;
					continue;
				}
				else if(token.StartsWith("$") && !inQuote)
				{
					//we are working with a dynamic variable
					varList.Add(new Variable(token, true, mSP.Runspace));
				}
				else if(token.StartsWith("\"") && !inQuote)
				{
					//we are working with a static string
					varList.Add(ResolveStringLiteral(token));
				}
				else if((char.IsDigit(token[0]) || token[0] == '-') && !inQuote)
				{
					//we are working with an integer
					varList.Add(ResolveIntegerLiteral(token));
				}
				else if(token.StartsWith("%") && !inQuote)
				{
					//we are working with a property reference
					varList.Add(ResolvePropertyParts(token));
				}
				else if(String.Equals(token, "this", StringComparison.CurrentCultureIgnoreCase))
				{
					//We're working with 'this'
					BaseEntity e = mSP.Host.Script_EntityID.GetEntity();

					if(e != null)
						varList.Add(new Variable(e.Name, false, mSP.Runspace));
					else
						throw new Exception("Cannot resolve 'this', no entity is bound");
				}
				else
				{
					//assume string if none of these worked
					Variable v = new Variable(null, null);
					// The StringValue setter clears the null host and property this Variable was
					// built with, leaving a plain string.
					v.StringValue = token;
					varList.Add(v);
				}
			}

			return varList.ToArray();
		}
	}
}
