using System;
using Calvalin.Mbm.Profile;

namespace Calvalin.Mbm.MbmFramework
{
    /// <summary>
    /// Profile helpers of the framework.
    /// </summary>
    internal static class Profile
    {
        /// <summary>
        /// The first ID given to an imported profile; IDs below it belong to the device's own profiles.
        /// </summary>
        public const int ImportedProfileStartID = 1000;

        /// <summary>
        /// Reads an authentication protocol written by name (any case) or number; anything else is NONE.
        /// </summary>
        public static MbnProfile.AuthProtocols GetAuthProtocol(string text)
        {
            MbnProfile.AuthProtocols protocol;
            if (Enum.TryParse((text ?? "").Trim(), true, out protocol) && Enum.IsDefined(typeof(MbnProfile.AuthProtocols), protocol))
            {
                return protocol;
            }
            return MbnProfile.AuthProtocols.NONE;
        }
    }
}
