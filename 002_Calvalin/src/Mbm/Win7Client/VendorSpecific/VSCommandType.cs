namespace Calvalin.MBM.Win7Client.VendorSpecific
{
    /// <summary>
    /// Specifies the different vendor specific commands
    /// that we have that can be handled.
    /// </summary>
    internal enum VSCommandType
    {
        Default, // No vendor specific command
        EnterPIN, // Enter PIN
        Attach // Attach Device
    }
}
