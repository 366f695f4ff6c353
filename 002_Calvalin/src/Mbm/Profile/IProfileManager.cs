/*
 * Reads the current MBN profile and switches secondary APN use.
 */
namespace Calvalin.Mbm.Profile
{
    internal interface IProfileManager
    {
        string GetCurrentMbnProfile();
        bool HasCurrentProfileSecondaryApn { get; }
        void ToggleUseSecondaryApn();
    }
}
