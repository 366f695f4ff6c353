/*
 * Tests reading profiles to import from a CSV file. The constructor makes a temporary folder and
 * Dispose deletes it. Each test writes one CSV into it and passes that path to ImportProfiles,
 * along with the standard and custom profile lists it checks names against. ImportProfiles returns
 * the imported profiles and reports back through ref arguments: names that were already there,
 * names that were overwritten, and whether the file is corrupt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Calvalin.Mbm.Profile;
using Xunit;

namespace Calvalin.MBM.Tests
{
    /// <summary>
    /// Reading a list of profiles to import from a CSV file.
    /// </summary>
    public class ImportedProfileListTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens. xUnit builds a new instance for each
        /// test, so every test gets a folder of its own.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "calvalin-import-" + Guid.NewGuid().ToString("N"));

        public ImportedProfileListTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // The recursive delete takes the CSV file with the folder.
            Directory.Delete(folder, true);
        }

        private string WriteCsv(params string[] lines)
        {
            // Each call writes the same file name and replaces any earlier content; each test
            // calls this once.
            string path = Path.Combine(folder, "profiles.csv");
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void ImportsNewProfilesAndReportsClashes()
        {
            // The field order, as the assertions below show, is name, APN, user name, password, an
            // empty fifth field, DNS, DNS2 and authentication protocol.
            string path = WriteCsv(
                "Operator A,apn.a,userA,passA,,10.0.0.1,10.0.0.2,PAP",
                "Mine,apn.mine",
                "Standard,apn.standard");
            // "Standard" clashes with a standard profile and "Mine" with a custom one, and the two
            // clashes are handled differently.
            List<CsvProfile> standard = new List<CsvProfile> { new CsvProfile { ID = 1, ProfileName = "Standard" } };
            List<CsvProfile> custom = new List<CsvProfile> { new CsvProfile { ID = 2, ProfileName = "Mine", APN = "old" } };
            string alreadyExisting = "", overwritten = "";
            bool corrupt = false;

            List<CsvProfile> imported = new ImportedProfileList().ImportProfiles(path, standard, custom, new List<CsvProfile>(),
                ref alreadyExisting, ref overwritten, ref corrupt);

            Assert.False(corrupt);
            // A clash with a standard profile is only reported, and that row is not imported.
            Assert.Equal("Standard", alreadyExisting);
            // A clash with a custom profile is reported as overwritten: the old entry leaves the
            // custom list and the CSV row is imported in its place.
            Assert.Equal("Mine", overwritten);
            Assert.Empty(custom);
            Assert.Equal(2, imported.Count);

            CsvProfile a = imported[0];
            Assert.Equal("Operator A", a.ProfileName);
            Assert.Equal("apn.a", a.APN);
            Assert.Equal("userA", a.UserName);
            Assert.Equal("passA", a.Password);
            Assert.Equal("10.0.0.1", a.DNS);
            Assert.Equal("10.0.0.2", a.DNS2);
            Assert.Equal(MbnProfile.AuthProtocols.PAP, a.AuthProtocol);
            // Imported profiles get IDs above ImportedProfileStartID, and each row gets its own.
            Assert.True(a.ID > Calvalin.Mbm.MbmFramework.Profile.ImportedProfileStartID);

            Assert.Equal("Mine", imported[1].ProfileName);
            Assert.Equal("apn.mine", imported[1].APN);
            Assert.NotEqual(a.ID, imported[1].ID);
        }

        [Fact]
        public void ListWithoutProfileNameIsCorrupt()
        {
            // A name of only a space counts as missing. Even with a valid first row, the whole
            // import then returns null and sets corrupt.
            string path = WriteCsv("Operator A,apn.a", " ,apn.b");
            string alreadyExisting = "", overwritten = "";
            bool corrupt = false;

            List<CsvProfile> imported = new ImportedProfileList().ImportProfiles(path, new List<CsvProfile>(), new List<CsvProfile>(),
                new List<CsvProfile>(), ref alreadyExisting, ref overwritten, ref corrupt);

            Assert.Null(imported);
            Assert.True(corrupt);
        }
    }
}
