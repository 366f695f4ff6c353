namespace Calvalin.Mbm.MbmFramework.Text
{
    using System;
    using System.Reflection;
    using Calvalin.MBM.Debug;
    using System.Text;
    using System.Collections.Generic;
    using System.Threading;
    /// <summary>
    /// A container for longer static functions on strings.
    /// </summary>
    internal class String
    {
        #region Static Members

        /// <summary>
        /// Decimal units (1000 per step), not 1024, so 1500 bytes shows as "1.5 kB".
        /// </summary>
        private const double cKiloByte = 1000.00;
        private const double cMegaByte = 1000000.00;
        private const double cGigaByte = 1000000000.00;

        #endregion //Static Members

        private String()
        {
        }

        #region Instance Methods

        /// <summary>
        /// Transforms the first layer of properties into a string.
        /// It outputs the property names with their value encapsulated
        /// in parentheses. It will asterix pointers, etc. It will not dive
        /// into structures or properties that have a non NULL value
        /// </summary>
        /// <param name="obj">The object to display its properties.</param>
        /// <returns>The string of the object values</returns>
        public static string PropertiesToString(object obj)
        {
            // Any reflection or ToString failure is caught below, so the caller gets a message
            // string instead of an exception; a null obj ends up there as well.
            string output;
            try
            {
                // Loop over each property
                StringBuilder result = new StringBuilder();
                PropertyInfo[] properties = obj.GetType().GetProperties();
                foreach (PropertyInfo prop in properties)
                {
                    // Write-only properties are skipped since GetValue would throw on them.
                    if (prop.CanRead)
                    {
                        result.Append(prop.Name);
                        result.Append(": ");
                        // Indexed properties make GetValue with null index arguments throw, which
                        // sends the whole call to the catch block.
                        object value = prop.GetValue(obj, null);
                        if (value == null)
                        {
                            result.Append("[null]");
                        }
                        else if (value is Array)
                        {
                            result.Append("[");
                            if (((Array)value).Length > 0)
                            {
                                foreach (object element in (Array)value)
                                {
                                    if (element == null)
                                    {
                                        result.Append("null");
                                    }
                                    else
                                    {
                                        result.Append(element.ToString());
                                    }
                                    result.Append(", ");
                                }
                                // Strips the trailing ", " after the last element; guarded by the
                                // length check so an empty array prints as "[]".
                                result.Remove(result.Length - 2, 2);
                            }
                            result.Append("]");
                        }
                        else
                        {
                            result.Append(value.ToString());
                        }
                        result.Append(", ");
                    }
                }
                //remove last ", "
                if (result.Length > 0)
                {
                    // Every readable property appends a trailing ", ", so a non-empty builder
                    // always ends with those two characters.
                    result.Remove(result.Length - 2, 2);

                    output = result.ToString();
                }
                else
                {
                    output = "";
                }
            }
            catch (Exception e)
            {
                output = "Failed to describe properties as a string. " + e.Message;
            }

            return output;
        }

        /// <summary>
        /// Transforms the public fields of a structure into a string, as PropertiesToString does
        /// with properties.
        /// </summary>
        /// <param name="obj">The structure to display its fields.</param>
        /// <returns>The string of the field values</returns>
        public static string StructMembersToString(object obj)
        {
            try
            {
                StringBuilder result = new StringBuilder();
                foreach (FieldInfo field in obj.GetType().GetFields())
                {
                    if (result.Length > 0)
                    {
                        result.Append(", ");
                    }
                    result.Append(field.Name).Append(": ").Append(field.GetValue(obj) ?? "[null]");
                }
                return result.ToString();
            }
            catch (Exception e)
            {
                return "Failed to describe fields as a string. " + e.Message;
            }
        }

        /// <summary>
        /// A simple formatter that will determine the bytes, kB, MB, or GB to 
        /// be used for the statistics displayed to the end user. 
        /// </summary>
        public static string UpdateUpAndDownloadBytes(ulong bytes)
        {
            // Every ulong falls into one of the branches below, so this initial value is always
            // overwritten.
            string s = "0 B";
            // ulong is compared against a double constant; values at or above the last threshold
            // go to GB, so 2500000000 gives "2.5 GB".
            if (bytes < cKiloByte)
            {
                s = bytes + " B";
            }
            else if (bytes < cMegaByte)
            {
                s = FormatStatisticsString(bytes, cKiloByte, 1) + " kB";
            }
            else if (bytes < cGigaByte)
            {
                s = FormatStatisticsString(bytes, cMegaByte, 1) + " MB";
            }
            else
            {
                s = FormatStatisticsString(bytes, cGigaByte, 1) + " GB";
            }
            return s;
        }

        /// <summary>
        /// Formats a statistics string to display a value with decimal points.
        /// </summary>
        private static string FormatStatisticsString(ulong bytes, double div, int decimals)
        {
            // ToString uses the current culture, so the decimal separator may be a comma, and
            // whole values drop the decimal, e.g. 2000 / 1000 gives "2".
            string s = Math.Round(bytes / div, decimals).ToString();
            return s;
        }

        /// <summary>
        /// Prints information to the log
        /// </summary>
        public static void PrintInformation(string function, string message, bool useStartSign, bool useStopSign, bool printThreadId, bool useLog)
        {
            // With useLog false nothing is written, not even the separator lines.
            if (useLog)
            {
                if (printThreadId)
                {
                    message = message + ". ThreadId: " + System.Threading.Thread.CurrentThread.ManagedThreadId;
                }
                if (useStartSign)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "", "************************************");
                }

                // The timestamp is prepended after the thread id was appended, so the id stays at
                // the end of the line.
                string msg = DateTime.Now + ". " + message;
                MbmDbg.Logg(Severity.Info, Block.API, function, msg);
                if (useStopSign == true)
                {
                    MbmDbg.Logg(Severity.Info, Block.API, "", "************************************");
                }
            }
        }

        /// <summary>
        /// Prints information to the log.
        /// </summary>
        public static void PrintInformation(string function, string message, bool useLog)
        {
            PrintInformation(function, message, false, false, false, useLog);
        }

        /// <summary>
        /// Prints information to the log.
        /// </summary>
        public static void PrintInformation(string function, string message, bool useStartStopSign, bool printThreadId, bool useLog)
        {
            // One flag drives both the leading and the trailing separator line.
            PrintInformation(function, message, useStartStopSign, useStartStopSign, printThreadId, useLog);
        }

        #endregion //Instance Methods
    }
}
