namespace Calvalin.Mbm.Profile
{
    /// <summary>
    /// One profile as a line of a profile CSV file. It is a class, so a profile found in a list is
    /// changed in place.
    /// </summary>
    internal class CsvProfile
    {
        /// <summary>
        /// The profile ID.
        /// </summary>
        public int ID;

        /// <summary>
        /// The name of the profile.
        /// </summary>
        public string ProfileName;

        /// <summary>
        /// The access point name.
        /// </summary>
        public string APN;

        /// <summary>
        /// The user name.
        /// </summary>
        public string UserName;

        /// <summary>
        /// The password.
        /// </summary>
        public string Password;

        /// <summary>
        /// The static IP address, empty when the address is given by the network.
        /// </summary>
        public string StaticIP;

        /// <summary>
        /// The primary DNS server address.
        /// </summary>
        public string DNS;

        /// <summary>
        /// The secondary DNS server address.
        /// </summary>
        public string DNS2;

        /// <summary>
        /// The authentication protocol; written to the file by name.
        /// </summary>
        public MbnProfile.AuthProtocols AuthProtocol;
    }
}
