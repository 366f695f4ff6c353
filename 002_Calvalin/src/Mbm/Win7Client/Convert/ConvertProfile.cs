/*
 * Holds GetNameFromXML, which returns an empty string for any profile XML it is given.
 */
using System;

namespace Calvalin.MBM.Win7Client.Convert
{
    static class ConvertProfile
    {
        internal static string GetNameFromXML(string xmlProfile)
        {
            return "";
        }
    }
}
