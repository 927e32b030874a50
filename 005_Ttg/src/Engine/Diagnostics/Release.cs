/*
 * Runtime argument and state checks that stay in every build; each one throws a specific exception
 * whose message names the parameter when a name is given. The Validate* methods report bad
 * arguments through ArgumentException and its subtypes, Require* reports broken internal state
 * through InvalidStateException or a type the caller chooses, and ValidateFileExists uses
 * FileNotFoundException. The path checks call the private IsValidDirectoryPath and IsValidFilePath
 * parsers, which split drive-letter and UNC paths on backslashes. Debug forwards to these same
 * methods, so changing a message or an exception type here changes both classes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Jalbebex.Ttg.Engine.IO;

namespace Jalbebex.Ttg.Engine.Diagnostics
{
    public static partial class Release
    {
        #region Constants

        /// <summary>
        /// Inclusive upper length bound for a whole file path in IsValidFilePath; directory paths
        /// use their own bound of 256.
        /// </summary>
        private const int MaxPathLength = 260;
        
        #endregion

        #region Static Methods

        [DebuggerStepThrough]
        [ContractAnnotation(ValidateNull_parameterValue)]
        public static void ValidateNotNull(
            object parameterValue, string parameterName = null)
        {
            if (parameterValue == null)
            {
                throw new ArgumentNullException(
                    parameterName == null
                    ? "The value must not be null."
                    : "The value of parameter '" + parameterName + "' must not be null.", parameterName);
            }
        }

        [DebuggerStepThrough]
        [ContractAnnotation(ValidateNullOrEmpty_parameterValue)]
        public static void ValidateNotNullOrEmpty(
            string parameterValue, string parameterName = null)
        {
            // Only null and "" fail; a whitespace-only string such as " " passes.
            if (string.IsNullOrEmpty(parameterValue))
            {
                throw new ArgumentException(
                    parameterName == null
                        ? "The value must neither be null nor an empty string."
                        : ("The value of parameter '" + parameterName)
                            + "' must neither be null nor an empty string.", parameterName);
            }
        }

        [DebuggerStepThrough]
        public static void ValidateFileName(
            string parameterValue, string parameterName = null)
        {
            if (!IsValidFileName(parameterValue))
            {
                throw new ArgumentException(
                    parameterName == null
                        ? "The value must contain a valid file name."
                        : ("The value of parameter '" + parameterName)
                            + "' must contain a valid file name.", parameterName);
            }
        }

        [DebuggerStepThrough]
        public static void ValidateDirectoryPath(
            string parameterValue, string parameterName = null)
        {
            if (!IsValidDirectoryPath(parameterValue))
            {
                throw new ArgumentException(
                    parameterName == null
                        ? "The value must contain a valid directory."
                        : $"The value of parameter '{parameterName}' must contain a valid directory.", parameterName);
            }
        }

        [DebuggerStepThrough]
        public static void ValidateFilePath(
            string parameterValue, string parameterName = null)
        {
            if (!IsValidFilePath(parameterValue))
            {
                throw new ArgumentException(
                    parameterName == null
                        ? "The value must contain a valid path."
                        : ("The value of parameter '" + parameterName)
                            + "' must contain a valid path.", parameterName);
            }
        }

        [DebuggerStepThrough]
        [ContractAnnotation(ValidateNull_parameterValue)]
        public static void ValidateFileExists(
            string parameterValue, string parameterName = null)
        {
            // File.Exists returns false for null, an empty string or a directory, so each of these
            // throws FileNotFoundException here.
            if (!File.Exists(parameterValue))
            {
                throw new FileNotFoundException(
                    parameterName == null
                        ? "The value must contain a path to an existing file."
                        : ("The value of parameter '" + parameterName)
                            + "' must contain a path to an existing file.", parameterName);
            }
        }

        [DebuggerStepThrough]
        public static void ValidateMinimum<TValue>(
            TValue parameterValue, TValue minimumValue,
            string parameterName = null) where TValue : IComparable
        {
            // The minimum itself passes. With minimum 1, the value 0 throws and the value 1
            // passes.
            if (parameterValue.CompareTo(minimumValue) < 0)
            {
                string message
                    = parameterName == null
                    ? $"The value must not be less than '{minimumValue}'."
                    : $"The value of parameter '{parameterName}' must not be less than '{minimumValue}'.";

                // This constructor takes (paramName, actualValue, message), so the rejected value
                // is kept in the exception's ActualValue.
                throw new ArgumentOutOfRangeException(parameterName, parameterValue, message);
            }
        }

        [DebuggerStepThrough]
        public static void ValidateMaximum<TValue>(
            TValue parameterValue, TValue maximumValue,
            string parameterName = null) where TValue : IComparable
        {
            // The maximum itself passes. With maximum 10, the value 11 throws.
            if (parameterValue.CompareTo(maximumValue) > 0)
            {
                string message
                    = parameterName == null
                    ? $"The value must not be greater than '{maximumValue}'."
                    : $"The value of parameter '{parameterName}' must not be greater than '{maximumValue}'.";

                throw new ArgumentOutOfRangeException(parameterName, parameterValue, message);
            }
        }

        [DebuggerStepThrough]
        public static void ValidateRange<TValue>(
            TValue parameterValue, TValue minimumValue, TValue maximumValue,
            string parameterName = null) where TValue : IComparable
        {
            // Both bounds are inclusive: with minimum 1 and maximum 10, the values 1 and 10 pass,
            // while 0 and 11 throw. If minimumValue is greater than maximumValue, every value
            // fails one of the two comparisons and throws.
            if (parameterValue.CompareTo(minimumValue) < 0 ||
                parameterValue.CompareTo(maximumValue) > 0)
            {
                string message
                       = parameterName == null
                       ? $"The value must neither be less than '{minimumValue}' nor greater than '{maximumValue}'."
                         : $"The value of parameter '{parameterName}' must neither be less than '{minimumValue}' nor " +
                         $"greater than '{maximumValue}'.";

                throw new ArgumentOutOfRangeException(parameterName, parameterValue, message);
            }
        }

        [DebuggerStepThrough]
        [ContractAnnotation(Validate_condition)]
        public static void Validate(
            bool condition, string parameterName = null)
        {
            if (!condition)
            {
                throw new ArgumentException(
                    parameterName == null
                        ? "The value" + " is not valid."
                        : ("The value of parameter '" + parameterName)
                            + "' is not valid.", parameterName);
            }
        }

        [DebuggerStepThrough]
        [ContractAnnotation(Validate_condition)]
        public static void Validate<TException>(
            bool condition, string parameterName = null) where TException : ArgumentException
        {
            if (!condition)
            {
                string message = parameterName == null
                               ? "The value" + " is not valid."
                               : "The value of parameter '" + parameterName + "' is not valid.";

                // ArgumentNullException and ArgumentOutOfRangeException take the parameter name first.
                var isParameterNameFirst = typeof(TException) == typeof(ArgumentNullException) || typeof(TException) == typeof(ArgumentOutOfRangeException);
                // Looks up a public (string, string) constructor. For example,
                // Validate<ArgumentNullException>(x != null) with no name calls new
                // ArgumentNullException(null, "The value is not valid.").
                var constructor = typeof(TException).GetConstructor(new[] { typeof(string), typeof(string) });

                // If the type has no such constructor, it must have a one-string constructor that
                // receives the message only, and the parameter name is dropped.
                throw (TException)(constructor != null
                    ? constructor.Invoke(isParameterNameFirst ? new object[] { parameterName, message } : new object[] { message, parameterName })
                    : Activator.CreateInstance(typeof(TException), message));
            }
        }

        [DebuggerStepThrough]
        [ContractAnnotation(RequireNotNull_value)]
        public static void RequireNotNull(object value)
        {
            // A null here counts as invalid internal state rather than a bad argument, so callers
            // see InvalidStateException and not ArgumentNullException.
            if (value == null)
            {
                throw new InvalidStateException("The value must not be null.");
            }
        }

        [DebuggerStepThrough]
        [ContractAnnotation(Require_conditionException)]
        public static void Require<TException>(
            bool condition, string message = null) where TException : Exception
        {
            if (!condition)
            {
                // TException needs a public constructor that takes one string; otherwise
                // Activator.CreateInstance throws MissingMethodException instead of TException. A
                // null message becomes the default text.
                throw (TException)Activator.CreateInstance(typeof(TException), message ?? "The required condition is not met.");
            }
        }

        [DebuggerStepThrough]
        [ContractAnnotation(Require_condition)]
        public static void Require(
            bool condition, string message = null)
        {
            if (!condition)
            {
                throw new InvalidStateException(message ?? "The required condition is not met.");
            }
        }

        /// <summary>
        /// Works on the string alone. Example: "C:\Data\Logs" splits into "C:", "Data" and "Logs";
        /// the drive matches "C:\" and "Data" has no invalid character, so the result then depends
        /// on the IsValidFilePath test and the 256-character limit.
        /// </summary>
        private static bool IsValidDirectoryPath(string directory)
        {
            if (string.IsNullOrWhiteSpace(directory))
                return false;

            bool isNetwork = false;
            if (directory.StartsWith(@"\\"))
            {
                isNetwork = true;
                // A UNC prefix is replaced with the drive prefix N:\ so that the split and the
                // later IsValidFilePath call see a drive-style path. "\\srv\share" becomes
                // "N:\srv\share", one character longer, and the length limit measures that longer
                // string.
                directory = "N:\\" + directory.Substring(2);
            }

            string[] directoryParts = directory.Split('\\');

            // A bare drive such as "C:", or any string without a backslash, has fewer than two
            // parts.
            if (directoryParts.Length < 2)
            {
                return false;
            }

            // Empty parts come from doubled or trailing backslashes; "C:\Data\" ends in an empty
            // part and is rejected.
            if (directoryParts.Any(string.IsNullOrWhiteSpace))
            {
                return false;
            }

            if (!isNetwork)
            {
                string driveName = directoryParts[0] + @"\";
                // Only the 26 letters A to Z followed by a colon match, ignoring case: "c:" and
                // "C:" pass, while "1:" and "CD:" fail.
                if (Enumerable.Range('A', 'Z' - 'A' + 1).All(i => string.Compare(driveName, char.ConvertFromUtf32(i) + @":\",
                        StringComparison.OrdinalIgnoreCase) != 0))
                {
                    return false;
                }
            }

            char[] invalidPathChars = Path.GetInvalidPathChars();

            // Checks only the middle parts, because the first is the drive and the last is left to
            // the IsValidFilePath test below; "C:\a:b\c" is rejected for the colon in "a:b".
            for (int i = 1; i < directoryParts.Length - 1; i++)
            {
                if (directoryParts[i].Any(c => invalidPathChars.Contains(c) || c == ':'))
                {
                    return false;
                }
            }

            // A string that passes as a file path is refused, so IsValidDirectoryPath and
            // IsValidFilePath never both return true for the same input.
            if (IsValidFilePath(directory))
            {
                return false;
            }

            // The 256-character limit is inclusive and is measured after the UNC rewrite.
            return directory.Length <= 256;
        }

        /// <summary>
        /// Uses the same split-and-check steps as IsValidDirectoryPath, but the last part must pass
        /// IsValidFileName and the length limit is MaxPathLength.
        /// </summary>
        private static bool IsValidFilePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            bool isNetwork = false;
            if (path.StartsWith(@"\\"))
            {
                isNetwork = true;
                path = "N:\\" + path.Substring(2);
            }

            string[] names = path.Split('\\');

            if (names.Length < 2)
            {
                return false;
            }

            if (names.Any(string.IsNullOrWhiteSpace))
            {
                return false;
            }

            if (!isNetwork)
            {
                string driveName = names[0] + @"\";
                if (Enumerable.Range('A', 'Z' - 'A' + 1).All(i => string.Compare(driveName, char.ConvertFromUtf32(i) + @":\",
                        StringComparison.OrdinalIgnoreCase) != 0))
                {
                    return false;
                }
            }

            char[] invalidPathChars = Path.GetInvalidPathChars();

            for (int i = 1; i < names.Length - 1; i++)
            {
                if (names[i].Any(c => invalidPathChars.Contains(c) || c == ':'))
                {
                    return false;
                }
            }

            // The last part is the file name; for "C:\Data\report.txt" that part is "report.txt".
            if (!IsValidFileName(names[names.Length - 1]))
            {
                return false;
            }

            // A path of 260 characters passes; one of 261 fails.
            return path.Length <= MaxPathLength;
        }

        #endregion
        #region Constants

        /// <summary>
        /// These repeat Debug's contract strings, because Debug's constants are private and not
        /// visible here.
        /// </summary>
        private const string Validate_condition = ValidateCondition;
        private const string ValidateCondition = "condition:false => halt";
        private const string RequireNotNull_value = "null => halt";
        private const string ValidateNull_parameterValue = "parameterValue:null => halt";
        private const string ValidateNullOrEmpty_parameterValue = "parameterValue:null => halt";
        private const string Require_condition = ValidateCondition;
        private const string Require_conditionException = ValidateCondition;

        #endregion
    }
}
