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
            // Null or malformed XML yields an empty string, as does a profile without a name.
            try
            {
                return new Calvalin.Mbm.Profile.MbnProfile(xmlProfile).Name;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
