using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Calvalin.Mbm.Profile;
using Xunit;

namespace Calvalin.MBM.Tests
{
    /// <summary>
    /// The Windows 7 profile manager on its own (no device): the profiles and the current profile
    /// in the profile settings file, and the MBN profile made from the current profile.
    /// </summary>
    public class ProfileManagerTests : IDisposable
    {
        private static readonly XNamespace Ns = "http://www.microsoft.com/networking/WWAN/profile/v1";

        private static readonly string DataPath = Path.Combine(Path.GetTempPath(), "calvalin-profiles-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        private readonly ProfileManager manager;

        public ProfileManagerTests()
        {
            // The settings go to a folder of this test run; each test starts without them.
            ProfileManager.UserDataPath = DataPath;
            manager = new ProfileManager();
        }

        public void Dispose()
        {
            Directory.Delete(DataPath, true);
        }

        private static Profile NewProfile(string name, string apn)
        {
            return new Profile { profileName = name, apn = apn, name = "user", password = "secret", authenticationProtocols = "CHAP" };
        }

        private Profile[] List()
        {
            int err = -1;
            ArrayList list = manager.GetProfileList(ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            return list.Cast<Profile>().ToArray();
        }

        [Fact]
        public void AddedProfilesAreListedUnderNewIds()
        {
            int err = -1;
            int first = manager.AddProfile(NewProfile("Home", "internet"), ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            int second = manager.AddProfile(NewProfile("Work", "corporate"), ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.NotEqual(first, second);

            manager.AddProfile(NewProfile("Home", "other"), ref err);
            Assert.Equal((int)Errors.PROFILE_ALREADY_EXISTS, err);

            Profile[] profiles = new ProfileManager().GetProfileList(ref err).Cast<Profile>().ToArray();
            Assert.Equal(new[] { "Home", "Work" }, profiles.Select(p => p.profileName));
            Assert.Equal(new[] { first, second }, profiles.Select(p => p.id));
            Assert.Equal("corporate", profiles[1].apn);
            Assert.Equal("user", profiles[1].name);
            Assert.Equal("CHAP", profiles[1].authenticationProtocols);
        }

        [Fact]
        public void ProfilesAreModifiedAndDeletedById()
        {
            int err = -1;
            int id = manager.AddProfile(NewProfile("Home", "internet"), ref err);
            int other = manager.AddProfile(NewProfile("Work", "corporate"), ref err);

            Profile modified = List().Single(p => p.id == id);
            modified.apn = "internet.new";
            modified.dns1 = "10.0.0.1";
            Assert.Equal((int)Errors.NO_ERROR, manager.ModifyProfile(modified));
            Assert.Equal("internet.new", List().Single(p => p.id == id).apn);
            Assert.Equal("10.0.0.1", List().Single(p => p.id == id).dns1);

            Assert.Equal((int)Errors.NO_ERROR, manager.DeleteProfile(id));
            Assert.Equal(new[] { other }, List().Select(p => p.id));
            Assert.Equal((int)Errors.NO_PROFILE_MATCHING_ID, manager.DeleteProfile(id));
            Assert.Equal((int)Errors.NO_PROFILE_MATCHING_ID, manager.ModifyProfile(modified));
        }

        [Fact]
        public void CurrentProfileGivesTheMbnProfileToConnectWith()
        {
            int err = -1;
            manager.GetCurrentProfile(ref err);
            Assert.Equal((int)Errors.NO_ACTIVE_PROFILE, err);

            Profile profile = NewProfile("Home", "internet");
            profile.apn2 = "internet.backup";
            int id = manager.AddProfile(profile, ref err);
            Assert.Equal((int)Errors.NO_PROFILE_MATCHING_ID, manager.SetCurrentProfile(id + 1));
            Assert.Equal((int)Errors.NO_ERROR, manager.SetCurrentProfile(id));

            CurrentProfile current = manager.GetCurrentProfile(ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.Equal(id, current.id);
            Assert.Equal("Home", current.profileName);

            XElement xml = XElement.Parse(manager.GetCurrentMbnProfile());
            XElement context = xml.Element(Ns + "Context");
            Assert.Equal(Ns + "MBNProfile", xml.Name);
            Assert.Equal("manual", (string)xml.Element(Ns + "ConnectionMode"));
            Assert.Equal("internet", (string)context.Element(Ns + "AccessString"));
            Assert.Equal("user", (string)context.Element(Ns + "UserLogonCred").Element(Ns + "UserName"));
            Assert.Equal("secret", (string)context.Element(Ns + "UserLogonCred").Element(Ns + "Password"));
            Assert.Equal("CHAP", (string)context.Element(Ns + "AuthProtocol"));

            Assert.True(manager.HasCurrentProfileSecondaryApn);
            manager.ToggleUseSecondaryApn();
            Assert.Equal("internet.backup", (string)XElement.Parse(manager.GetCurrentMbnProfile()).Element(Ns + "Context").Element(Ns + "AccessString"));

            Assert.Equal((int)Errors.NO_ERROR, manager.DeleteProfile(id));
            manager.GetCurrentProfile(ref err);
            Assert.Equal((int)Errors.NO_ACTIVE_PROFILE, err);
        }
    }
}
