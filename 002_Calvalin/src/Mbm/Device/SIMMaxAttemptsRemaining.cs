namespace Calvalin.Mbm.Device
{
    /// <summary>
    /// The attempts a SIM allows before it blocks, reported when the real counts are not known.
    /// </summary>
    internal enum SIMMaxAttemptsRemaining
    {
        /// <summary>
        /// PIN attempts before the PUK is required.
        /// </summary>
        Pin = 3,
        /// <summary>
        /// PUK attempts before the SIM is blocked for good.
        /// </summary>
        Puk = 10
    }
}
