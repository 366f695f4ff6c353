/*
 * Lists the warning kinds a message box can carry, with zero meaning no warning.
 */
namespace Logic.Controls
{
    public enum MessageBoxWithWarning
    {
        /// <summary>
        /// An unset field of this enum type defaults to zero, so it reads as None.
        /// </summary>
        None = 0,
        ConnectWhileRoaming,
    }
}
