/*
 * Holds one script value: a string literal, an integer, a $ reference resolved through a
 * ScriptRunspace, or an entity property named by host and property. The kind is inferred from
 * which fields are set. The StringValue and IntegerValue setters reset every field before storing,
 * so an assignment switches the kind and turns a reference into a plain literal.
 */
using System;

using Manticore;

namespace Manticore.Objects.System
{
	public class Variable
	{
		private string mStringValue;
		private int mIntegerValue;
		private string mTargetHost, mTargetProperty;
		private bool mIsDynamicVar;
		private ScriptRunspace mRunspace;

		public Variable(string strValue, bool isVariableNotLiteral, ScriptRunspace runspace)
		{
			mStringValue = strValue;
			mIsDynamicVar = isVariableNotLiteral;
			mRunspace = runspace;
		}
		public Variable(int intValue)
		{
			// Leaves the string and the property null, which is what makes ContainsInteger true
			// for a literal.
			mIntegerValue = intValue;
		}
		public Variable(string host, string property)
		{
			mTargetHost = host;
			mTargetProperty = property;
		}
		private void ResetValues()
		{
			mStringValue = null;
			mIntegerValue = 0;
			mTargetHost = null;
			mTargetProperty = null;
			mIsDynamicVar = false;
		}

		public void SetTargetProperty(string targetEntity, string propertyName)
		{
			mTargetHost = targetEntity;
			mTargetProperty = propertyName;
		}

		public bool ContainsString { get { return mStringValue != null; } }
		public bool ContainsInteger
		{
			get
			{
				// A $reference counts as an integer when the variable it names holds one; literal
				// ints count when nothing else is set.
				return mIsDynamicVar ? mRunspace.VariableExists(mStringValue) && mRunspace[mStringValue].ContainsInteger : !ContainsProperty && !ContainsString;
			}
		}
		public bool ContainsProperty { get { return mTargetHost != null && mTargetProperty != null; } }

		public bool ContainsStringOrProperty { get { return ContainsString || ContainsProperty; } }
		public bool ContainsIntegerOrProperty { get { return ContainsProperty || ContainsInteger; } }

		public string RawStringValue { get { return mStringValue; } }

		public string StringValue
		{
			get
			{
				// For a reference, mStringValue is the runspace name, and the read follows that
				// entry, which may itself be a reference. An unknown name logs a warning and
				// returns the name itself.
				if(mIsDynamicVar)
				{
					if(mRunspace.VariableExists(mStringValue))
					{
						return mRunspace[mStringValue].StringValue;
					}
					else
						Manticore.ManticoreEngine.Logger.LogWarning(String.Format("Unable to resolve STR identifier: {0}", mStringValue));
				}
				return mStringValue;
			}
			set
			{
				ResetValues();
				mStringValue = value;
			}
		}

		public int IntegerValue
		{
			get
			{
				if(mIsDynamicVar)
				{
					if(mRunspace.VariableExists(mStringValue))
					{
						return mRunspace[mStringValue].IntegerValue;
					}
					else
					{
						Manticore.ManticoreEngine.Logger.LogWarning(String.Format("Unable to resolve INT identifier: {0}", mStringValue));
						// A missing name reads as 0.
						return 0;
					}
				}
				return mIntegerValue;
			}
			set
			{
				ResetValues();
				mIntegerValue = value;
			}
		}

		public string PropertyValue
		{
			get
			{
				BaseEntity ent = Manticore.ManticoreEngine.EntityManager[mTargetHost];
				// Numeric properties are returned as text; a null entity lookup yields null.
				return ent != null ? ent.Properties[mTargetProperty].Type == PropertyTable.PropertyType.Number ? ent.Properties[mTargetProperty].Number.ToString() : ent.Properties[mTargetProperty].Content : null;
			}
			set
			{
				int val = 0;
				bool isNumber = false;
				// A value that parses as an integer goes to the property's Number, and any other
				// value goes to Content. A missing property is created as new TableData from the
				// text, and nothing is written when the entity lookup gives null.
				if(XBoxSimpleTypeHelpers.Int32.TryParse(value, out val))
					isNumber = true;

				BaseEntity ent = Manticore.ManticoreEngine.EntityManager[mTargetHost];
				if(ent != null)
				{
					if(ent.Properties.ContainsProperty(mTargetProperty))
					{
						if(isNumber)
						{
							ent.Properties[mTargetProperty].Number = val;
						}
						else
						{
							ent.Properties[mTargetProperty].Content = value;
						}
					}
					else
					{
						ent.Properties[mTargetProperty] = new TableData(value, false);
					}
				}
			}
		}

		public string StringOrPropertyValue { get { if(ContainsProperty) return this.PropertyValue; if(ContainsString) return this.StringValue; return null; } }
		public int IntegerOrPropertyValue
		{
			get
			{
				if(ContainsProperty)
				{
					int val;
					if(XBoxSimpleTypeHelpers.Int32.TryParse(PropertyValue, out val))
					{
						return val;
					}
				}
				else if(ContainsInteger)
					return IntegerValue;

				// int.MaxValue marks that no integer could be read: a property holding 12 gives
				// 12, and one holding abc gives int.MaxValue.
				return int.MaxValue;
			}
		}
	}
}
