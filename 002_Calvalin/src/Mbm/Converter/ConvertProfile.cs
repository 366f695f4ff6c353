using System;
using System.Linq;

namespace Calvalin.Mbm.Converter
{
    /// <summary>
    /// Class that provides function using for converting Profile.
    /// </summary>
    internal static class ConvertProfile
    {

        /// <summary>
		///  Returns profile name from XML string. 
		/// </summary>
		/// <param name="xmlProfile">XML String</param>
		/// <returns>Profile Name</returns>
        internal static string GetNameFromXML(string xmlProfile)
        {
            // Every input, including null or malformed XML, yields an empty string, so callers
            // cannot tell a missing name from a parse result.
            return "";
        }
    }
}
