/*
 * Debug-only argument and state checks: every method carries [Conditional("DEBUG")], so the
 * compiler removes each call, argument expressions included, from any caller built without the
 * DEBUG symbol. The Validate* and Require* methods each pass their arguments unchanged to the
 * Release method of the same name, so exception types and messages match Release exactly. Fail
 * reuses Release.Require with a false condition. The private constant strings feed JetBrains
 * ContractAnnotation attributes, which tell static analysis that a null value or a false condition
 * stops the caller.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Jalbebex.Ttg.Engine.Diagnostics
{
    public static class Debug
    {
        #region Static Methods

        /// <summary>
        /// Because of Conditional, a call such as Debug.ValidateNotNull(Load(), "x") in a build
        /// without DEBUG also skips Load(), so arguments must not have side effects the caller
        /// depends on.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(ValidateNull_parameterValue)]
        public static void ValidateNotNull(
            object parameterValue, string parameterName = null)
        {
            Release.ValidateNotNull(parameterValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(ValidateNullOrEmpty_parameterValue)]
        public static void ValidateNotNullOrEmpty(
            string parameterValue, string parameterName = null)
        {
            Release.ValidateNotNullOrEmpty(parameterValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void ValidateFileName(
            string parameterValue, string parameterName = null)
        {
            Release.ValidateFileName(parameterValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void ValidateDirectoryPath(
            string parameterValue, string parameterName = null)
        {
            Release.ValidateDirectoryPath(parameterValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void ValidateFilePath(
            string parameterValue, string parameterName = null)
        {
            Release.ValidateFilePath(parameterValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void ValidateMinimum<TValue>(
            TValue parameterValue, TValue minimumValue,
            string parameterName = null) where TValue : IComparable
        {
            Release.ValidateMinimum(parameterValue, minimumValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void ValidateMaximum<TValue>(
            TValue parameterValue, TValue maximumValue,
            string parameterName = null) where TValue : IComparable
        {
            Release.ValidateMaximum(parameterValue, maximumValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void ValidateRange<TValue>(
            TValue parameterValue, TValue minimumValue, TValue maximumValue,
            string parameterName = null) where TValue : IComparable
        {
            Release.ValidateRange(parameterValue, minimumValue, maximumValue, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(Validate_condition)]
        public static void Validate(
            bool condition, string parameterName = null)
        {
            Release.Validate(condition, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(Validate_condition)]
        public static void Validate<TException>(
            bool condition, string parameterName = null) where TException : ArgumentException
        {
            Release.Validate<TException>(condition, parameterName);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(RequireNotNull_value)]
        public static void RequireNotNull(object value)
        {
            Release.RequireNotNull(value);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(Require_conditionException)]
        public static void Require<TException>(
            bool condition, string message = null) where TException : Exception
        {
            Release.Require<TException>(condition, message);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(Require_condition)]
        public static void Require(
            bool condition, string message = null)
        {
            Release.Require(condition, message);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ContractAnnotation(FailHalt)]
        public static void Fail(string message)
        {
            Release.Require(false, message);
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public static void Log(string text)
        {
        }

        #endregion
        #region Constants

        /// <summary>
        /// Validate_condition refers to ValidateCondition, which is declared after it; C# resolves
        /// constants regardless of declaration order.
        /// </summary>
        private const string Validate_condition = ValidateCondition;
        /// <summary>
        /// The contract reads as parameter name, the input value that triggers the outcome, then
        /// "halt", meaning the method does not return normally.
        /// </summary>
        private const string ValidateCondition = "condition:false => halt";
        private const string RequireNotNull_value = "null => halt";
        private const string ValidateNull_parameterValue = "parameterValue:null => halt";
        private const string ValidateNullOrEmpty_parameterValue = "parameterValue:null => halt";
        /// <summary>
        /// With no input part, this contract says Fail halts on every call.
        /// </summary>
        private const string FailHalt = "=> halt";
        private const string Require_condition = ValidateCondition;
        private const string Require_conditionException = ValidateCondition;

        #endregion
    }
}
