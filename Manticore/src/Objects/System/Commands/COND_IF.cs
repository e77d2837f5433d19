/*
 * Script IF command that compares two operands using an operator given as text, then steers the
 * host ScriptProcessor: Advance when the condition is true, UseAlternate when it is false.
 * IsValidSyntax checks only the shape of the arguments. Execute checks that both operands are
 * integer-or-property or both are string-or-property, maps the operator text to a Condition, and
 * evaluates it through EvaluateCondition and the matching TestOperands overload. A type mismatch
 * or an unknown operator is logged and returns Failed without setting NextCursorAction.
 */
using System;
using Manticore.Objects;

namespace Manticore.Objects.System.Commands
{
    /// <summary>
    /// Causes the script to skip until the next associated CMD_ELSE or CMD_ENDIF statement if the condition is FALSE,
    /// conversely if the condition is TRUE execution continues to the next line.
    /// </summary>
    class COND_IF : ICommand
    {
        /// <summary>
        /// The first entry is the usage line; the rest describe args[0], args[1] and args[2] in
        /// that order.
        /// </summary>
        private string[] mDesc = new string[4] { "IF [lhs], [op], [rhs]", "First operand (LHS)", "Operator to use: ==, !=, <, <=, >, >=", "Second operands (RHS)" };

        #region ICommand Members

        private enum Condition
        {
            Equals,
            NotEquals,
            LessThan,
            LessThanEquals,
            GreaterThan,
            GreaterThanEquals,
        }

        /// <summary>
        /// The kind is decided by lhs first: if lhs counts as integer-or-property, rhs must too,
        /// and the string branch is not tried even when both could pass as strings.
        /// </summary>
        private bool DoTypesMatch(Variable lhs, Variable rhs)
        {
            if (lhs.ContainsIntegerOrProperty)
            {
                if (rhs.ContainsIntegerOrProperty)
                    return true;
            }
            else if (lhs.ContainsStringOrProperty)
            {
                if (rhs.ContainsStringOrProperty)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the integer path whenever lhs counts as integer-or-property and then reads rhs as
        /// an integer too, which relies on DoTypesMatch having passed first. Returns false when lhs
        /// is neither kind.
        /// </summary>
        private bool EvaluateCondition(Variable lhs, Variable rhs, Condition op)
        {
            if (lhs.ContainsIntegerOrProperty)
            {
                int leftOperand = lhs.IntegerOrPropertyValue;
                int rightOperand = rhs.IntegerOrPropertyValue;

                return TestOperands(leftOperand, rightOperand, op);
            }
            else if (lhs.ContainsStringOrProperty)
            {
                string leftOperand = lhs.StringOrPropertyValue;
                string rightOperand = rhs.StringOrPropertyValue;

                return TestOperands(leftOperand, rightOperand, op);
            }

            return false;
        }

        /// <summary>
        /// For example, lhs 3 and rhs 5 give true for LessThan and false for GreaterThanEquals.
        /// </summary>
        private bool TestOperands(int lhs, int rhs, Condition op)
        {
            switch (op)
            {
                case Condition.Equals:
                    return lhs == rhs;

                case Condition.NotEquals:
                    return lhs != rhs;

                case Condition.LessThan:
                    return lhs < rhs;

                case Condition.LessThanEquals:
                    return lhs <= rhs;

                case Condition.GreaterThan:
                    return lhs > rhs;

                case Condition.GreaterThanEquals:
                    return lhs >= rhs;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Strings support only equality and inequality, compared by value. An ordering operator
        /// such as "&lt;" on two strings gives false instead of failing, so the IF takes the
        /// alternate branch.
        /// </summary>
        private bool TestOperands(string lhs, string rhs, Condition op)
        {
            switch (op)
            {
                case Condition.Equals:
                    return lhs == rhs;

                case Condition.NotEquals:
                    return lhs != rhs;

                default:
                    return false;
            }
        }

        public ScriptCommandDispatcher.Result Execute(ScriptProcessor hostProcessor, Variable[] args)
        {
            // The type check runs before the operator is read, so a type mismatch is reported even
            // when the operator is also unknown.
            if (!DoTypesMatch(args[0], args[2]))
            {
                ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Type mismatch");
                return ScriptCommandDispatcher.Result.Failed;
            }

            bool evalResult = false;
            // The operator must match one of the six cases exactly; any other text, such as "=" or
            // "=<", falls to the default case.
            string op = args[1].StringValue;

            switch (op)
            {
                case "==":
                    evalResult = EvaluateCondition(args[0], args[2], Condition.Equals);
                    break;

                case "!=":
                    evalResult = EvaluateCondition(args[0], args[2], Condition.NotEquals);
                    break;

                case "<":
                    evalResult = EvaluateCondition(args[0], args[2], Condition.LessThan);
                    break;

                case "<=":
                    evalResult = EvaluateCondition(args[0], args[2], Condition.LessThanEquals);
                    break;

                case ">":
                    evalResult = EvaluateCondition(args[0], args[2], Condition.GreaterThan);
                    break;

                case ">=":
                    evalResult = EvaluateCondition(args[0], args[2], Condition.GreaterThanEquals);
                    break;

                default:
                    ManticoreEngine.Logger.LogScript(CommandName, "FAILED", "Unknown Operator: " + op);
                    return ScriptCommandDispatcher.Result.Failed;
                    
            }

            // Condition was a match, don't skip any lines
            if (evalResult)
            {
                hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.Advance;
                return ScriptCommandDispatcher.Result.Success;
            }

            // Otherwise condition was a mismatch, skip to alternate location
            hostProcessor.NextCursorAction = ScriptProcessor.CursorAction.UseAlternate;
            return ScriptCommandDispatcher.Result.Success;
        }

        /// <summary>
        /// Checks only the argument shape: exactly three arguments, operands of either kind, and an
        /// operator held as a string. Whether the operator is known and whether the operand kinds
        /// agree are checked by Execute at run time.
        /// </summary>
        public bool IsValidSyntax(Variable[] args)
        {
            if (args.Length == 3)
            {
                if (args[0].ContainsIntegerOrProperty || args[0].ContainsStringOrProperty)
                {
                    if (args[1].ContainsString)
                    {
                        return args[2].ContainsIntegerOrProperty || args[2].ContainsStringOrProperty;
                    }
                }
            }

            return false;
        }

        public string CommandName
        {
            get { return @"IF"; }
        }

        public string[] ParameterDescriptions
        {
            get { return mDesc; }
        }

        public ScriptCommandDispatcher.CmdType CommandType
        {
            // Reported as Conditional_Begin, the counterpart of the Conditional_End type that
            // ENDIFANIMATIONCOMPLETE reports.
            get { return ScriptCommandDispatcher.CmdType.Conditional_Begin; }
        }

        #endregion
    }
}
