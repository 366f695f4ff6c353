/*
 * Checks the Windows 7 client's profile calls against the simulated device. Two profiles are
 * added, one is changed and made current, the other is deleted, and then a CSV line is imported
 * and read back through the profile list. The constructor and Dispose bracket the test around the
 * shared import list beside the application. Its bytes are saved and the file removed before the
 * test. Afterwards it is written back, or a file the test created is deleted. Each listing goes
 * through List, which fails the test unless the call reports NO_ERROR.
 */
using System.IO;
using System.Linq;
using Calvalin.Mbm.Profile;
using Xunit;

namespace Calvalin.MBM.Tests.Win7
{
    /// <summary>
    /// The Windows 7 client: profiles added, modified, deleted, listed, made current
    /// and imported from a list.
    /// </summary>
    [Collection("WMCore port")]
    public class Win7ProfileTests : Win7Device
    {
        // The import list is kept beside the application; the test puts back what was there.
        private readonly string importedFile = ImportedProfileList.ApplicationPath + "ImportedProfiles.csv";
        /// <summary>
        /// Path.GetTempFileName creates an empty file when the field is initialised, and Dispose
        /// deletes it.
        /// </summary>
        private readonly string csv = Path.GetTempFileName();
        /// <summary>
        /// Null means no import list existed before the test, which tells Dispose to delete any new
        /// one rather than restore.
        /// </summary>
        private readonly byte[] importedBefore;

        public Win7ProfileTests()
        {
            importedBefore = File.Exists(importedFile) ? File.ReadAllBytes(importedFile) : null;
            if (importedBefore != null)
            {
                File.Delete(importedFile);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            File.Delete(csv);
            if (importedBefore != null)
            {
                File.WriteAllBytes(importedFile, importedBefore);
            }
            else if (File.Exists(importedFile))
            {
                File.Delete(importedFile);
            }
        }

        private Profile[] List()
        {
            int err = -1;
            Profile[] profiles = Device.GetProfileList(ref err).Cast<Profile>().ToArray();
            Assert.Equal((int)Errors.NO_ERROR, err);
            return profiles;
        }

        [Fact]
        public void ProfilesAreKeptSelectedAndImported()
        {
            Open();
            int err = -1;
            int home = Device.AddProfile(new Profile { profileName = "Home", apn = "home.apn" }, ref err);
            int work = Device.AddProfile(new Profile { profileName = "Work", apn = "work.apn", name = "me" }, ref err);
            Assert.Equal((int)Errors.NO_ERROR, err);
            Assert.Equal(new[] { "Home", "Work" }, List().Select(p => p.profileName));

            // The profile is taken from the stored list rather than built anew, so it carries its
            // id and the user name "me". The later check of current.name shows that ModifyProfile
            // kept the fields that were not changed.
            Profile changed = List().Single(p => p.id == work);
            changed.apn = "work2.apn";
            Assert.Equal((int)Errors.NO_ERROR, Device.ModifyProfile(changed));
            Assert.Equal((int)Errors.NO_ERROR, Device.SetCurrentProfile(work));
            CurrentProfile current = Device.GetCurrentProfile(ref err);
            Assert.Equal(work, current.id);
            Assert.Equal("work2.apn", current.apn);
            Assert.Equal("me", current.name);

            Assert.Equal((int)Errors.NO_ERROR, Device.DeleteProfile(home));
            Assert.Equal(new[] { "Work" }, List().Select(p => p.profileName));

            // One line of comma-separated fields. The checks below read its first three as profile
            // name, APN and user name.
            File.WriteAllLines(csv, new[] { "Imported,imported.apn,user9,pass9" });
            string existing = "", overwritten = "";
            // existing and overwritten are filled by reference and are not checked here.
            Assert.Equal((int)Errors.NO_ERROR, Device.OpenImportedProfileList(csv, ref existing, ref overwritten));
            Profile imported = List().Single(p => p.profileName == "Imported");
            Assert.Equal("imported.apn", imported.apn);
            Assert.Equal("user9", imported.name);
        }
    }
}
