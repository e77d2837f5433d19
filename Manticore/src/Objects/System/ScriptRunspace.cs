/*
 * Holds the named variables for one script run. ScriptProcessor creates a fresh one on each load,
 * and Variable's $ references resolve through it at read time.
 */
using System.Collections.Generic;

using Manticore;

namespace Manticore.Objects.System
{
	public class ScriptRunspace
	{
		Dictionary<string, Variable> mVariables;

		public ScriptRunspace()
		{
			mVariables = new Dictionary<string, Variable>();
		}

		public void WipeMemory()
		{
			mVariables.Clear();
		}

		public void SetVariable(string varName, Variable varValue)
		{
			// Replaces the stored object, so a Variable fetched earlier keeps its old value.
			if(mVariables.ContainsKey(varName))
				mVariables.Remove(varName);

			mVariables.Add(varName, varValue);
		}
		public void SetVariable(string varName, int val)
		{
			// Updates the stored Variable in place. Its setter clears any string, property or $
			// reference it held, and every holder of that object sees the change.
			if(mVariables.ContainsKey(varName))
			{
				mVariables[varName].IntegerValue = val;
			}
			else
			{
				mVariables.Add(varName, new Variable(val));
			}
		}
		public void SetVariable(string varName, string val)
		{
			if(mVariables.ContainsKey(varName))
			{
				mVariables[varName].StringValue = val;
			}
			else
			{
				mVariables.Add(varName, new Variable(val, false, null));
			}
		}

		public bool IsIntegerVariable(string identifier)
		{
			if(mVariables.ContainsKey(identifier))
			{
				return mVariables[identifier].ContainsInteger;
			}
			return false;
		}

		public bool IsStringVariable(string identifier)
		{
			if(mVariables.ContainsKey(identifier))
			{
				return mVariables[identifier].ContainsString;
			}
			return false;
		}

		public bool IsPropertyVariable(string identifier)
		{
			if(mVariables.ContainsKey(identifier))
			{
				return mVariables[identifier].ContainsProperty;
			}
			return false;
		}

		public bool VariableExists(string identifier)
		{
			return mVariables.ContainsKey(identifier);
		}

		public Variable this[string identifier]
		{
			get
			{
				// Throws KeyNotFoundException for an unknown name, so callers check VariableExists
				// first.
				return mVariables[identifier];
			}
		}
	}
}
