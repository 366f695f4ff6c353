/*
 * Parses a user-supplied CSV of profiles, merging it against the caller's connection, custom and
 * already imported profile lists, and loads and saves the program's own store of imported profiles
 * next to the executable. The store uses the import column layout with a numeric ID in front, so
 * the lines WriteProfileCSV writes are the lines ReadImportedProfilesFile parses. The
 * importedProfileID counter is shared between these methods. Reading the store raises it to the
 * highest stored ID, and each profile that an import creates or takes over from the custom list
 * gets the next value. Reading the store first therefore keeps new IDs above the stored ones.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Reflection;

using Calvalin.Mbm.MbmFramework;
using Debug = Calvalin.Mbm.Debug;

namespace Calvalin.Mbm.Profile
{
    internal class ImportedProfileList
    {
        #region Imported profile CSV file position --------------------------------

        /// <summary>
        /// Column indexes of an import file, which has no ID column: name, APN, user name,
        /// password, static IP, two DNS servers, then authentication protocol. Only the name is
        /// required, and trailing columns may be left off.
        /// </summary>
        private const int IMPORTED_PROFILE_CSV_POS_PROFILE_NAME = 0;
        private const int IMPORTED_PROFILE_CSV_POS_APN = 1;
        private const int IMPORTED_PROFILE_CSV_POS_USERNAME = 2;
        private const int IMPORTED_PROFILE_CSV_POS_PASSWORD = 3;
        private const int IMPORTED_PROFILE_CSV_POS_IP = 4;
        private const int IMPORTED_PROFILE_CSV_POS_DNS = 5;
        private const int IMPORTED_PROFILE_CSV_POS_DNS2 = 6;
        private const int IMPORTED_PROFILE_CSV_POS_AUTH_PROTOCOL = 7;

        #endregion

        #region Custom profile CSV file position --------------------------------

        /// <summary>
        /// Layout of a line with the numeric ID first and the import columns shifted right by one;
        /// each index equals an IMPORTED position plus one, the offset ReadImportedProfilesFile
        /// applies.
        /// </summary>
        private const int CUSTOM_PROFILE_CSV_POS_ID = 0;
        private const int CUSTOM_PROFILE_CSV_POS_PROFILE_NAME = 1;
        private const int CUSTOM_PROFILE_CSV_POS_APN = 2;
        private const int CUSTOM_PROFILE_CSV_POS_USERNAME = 3;
        private const int CUSTOM_PROFILE_CSV_POS_PASSWORD = 4;
        private const int CUSTOM_PROFILE_CSV_POS_IP = 5;
        private const int CUSTOM_PROFILE_CSV_POS_DNS = 6;
        private const int CUSTOM_PROFILE_CSV_POS_DNS2 = 7;
        private const int CUSTOM_PROFILE_CSV_POS_AUTH_PROTOCOL = 8;
        #endregion
        /// <summary>
        /// Folder of the running program with its trailing separator, got by splitting the assembly
        /// path on the directory separator and removing the last segment, the file name; for
        /// example C:\App\Calvalin.exe gives C:\App\.
        /// </summary>
        public static string ApplicationPath
        {
            get 
            {
                char[] delimiters = new char[] { Path.DirectorySeparatorChar };
                // Hosts without an entry assembly (a test runner, an unmanaged host) get the
                // folder of this library.
                string assemblyPath = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location;
                string[] splitPath = assemblyPath.Split(delimiters);
                string basePath = assemblyPath.Replace(splitPath[splitPath.Length - 1], "");
                return basePath;
            }
        }
        /// <summary>
        /// Store file for imported profiles, fixed when the instance is created.
        /// </summary>
        string IMPORTED_PROFILE_LIST_FILE_PATH = ApplicationPath + "ImportedProfiles.csv"; 

        /// <summary>
        /// Last ID handed out; ImportProfiles pre-increments it, so the first new profile gets the
        /// start ID plus one.
        /// </summary>
        int importedProfileID = MbmFramework.Profile.ImportedProfileStartID;

        public ImportedProfileList()
        {
        }

        /// <summary>
        /// Returns the profiles the file adds, both new ones and custom profiles taken over by
        /// name. Returns an empty list if the file does not exist, leaving corruptFile as passed
        /// in, and null when a line has an empty name or parsing throws. Names already in
        /// importedProfiles, or repeated in the file, are updated in place rather than returned.
        /// The ref strings receive comma-separated names such as "Home, Work" and are set only when
        /// at least one name is found.
        /// </summary>
        public List<CsvProfile> ImportProfiles(string path, List<CsvProfile> connectionProfiles, List<CsvProfile> customProfiles, List<CsvProfile> importedProfiles, ref string alreadyExistingProfiles,
                                                ref string overwrittenProfiles, ref bool corruptFile)
        {
            List<CsvProfile> newProfileList = new List<CsvProfile>();

            if (!File.Exists(path))
            {
                return newProfileList;
            }

            StringBuilder conflictProfilesSB = new StringBuilder();
            StringBuilder overwrittenProfilesSB = new StringBuilder();
            bool isConflict = false;
            bool isImportedOverwriteConflict = false;
            bool isOverwriteConflict = false;
            bool isIncompleteProfile = false;
            bool isDoubleConflict = false;

            // Assume the file is corrupt until a line with a comma is seen, so a file made only of
            // comma-free lines is reported corrupt with an empty result.
            corruptFile = true;

            using (StreamReader sr = new StreamReader(path))
            {
                while (!sr.EndOfStream)
                {
                    // Per-line flags start false for each line; isIncompleteProfile is not reset
                    // because setting it ends the loop.
                    isConflict = false;
                    isImportedOverwriteConflict = false;
                    isOverwriteConflict = false;
                    isDoubleConflict = false;

                    string line = sr.ReadLine();

                    // Lines without a comma are skipped, so a line holding only a name is not
                    // imported.
                    if (line.Contains(','))
                    {
                        corruptFile = false;

                        string[] columns = line.Split(',');

                        try
                        {
                            // Only the name is trimmed; the other columns are stored exactly as
                            // split.
                            string profileName = columns[IMPORTED_PROFILE_CSV_POS_PROFILE_NAME].Trim();

                            if (profileName != "")
                            {
                                // The order of the checks sets priority, and only the first list
                                // that holds the name counts. A name found among
                                // connectionProfiles is reported and skipped even if the other
                                // lists hold it too.
                                if (FindProfileConflict(profileName, connectionProfiles))
                                {
                                    if (conflictProfilesSB.Length > 0)
                                    {
                                        conflictProfilesSB.Append(", ");
                                    }
                                    conflictProfilesSB.Append(profileName);
                                    isConflict = true;
                                }
                                else if (FindProfileConflict(profileName, customProfiles))
                                {
                                    if (overwrittenProfilesSB.Length > 0)
                                    {
                                        overwrittenProfilesSB.Append(", ");
                                    }
                                    overwrittenProfilesSB.Append(profileName);
                                    isOverwriteConflict = true;
                                }
                                else if (FindProfileConflict(profileName, importedProfiles))
                                {
                                    isImportedOverwriteConflict = true;
                                }
                                else if (FindProfileConflict(profileName, newProfileList))
                                {
                                    isDoubleConflict = true;
                                }

                                if(!isConflict)
                                {
                                    CsvProfile csvProfile = new CsvProfile();

                                    if (isOverwriteConflict)
                                    {
                                        // Takes over the existing custom profile object, gives it
                                        // a fresh imported ID and removes it from the caller's
                                        // customProfiles, so the caller's list changes. The object
                                        // keeps its stored name.
                                        csvProfile = customProfiles.Find(profile => profile.ProfileName.Equals(profileName));
                                        csvProfile.ID = ++importedProfileID;
                                        customProfiles.Remove(csvProfile);
                                    }
                                    else if (isImportedOverwriteConflict)
                                    {
                                        // The existing imported profile is updated in place and
                                        // keeps its ID and name.
                                        csvProfile = importedProfiles.Find(profile => profile.ProfileName.Equals(profileName));
                                    }
                                    else if (isDoubleConflict)
                                    {
                                        // A name repeated in the file updates the object built
                                        // from its earlier line, so the later line's values win
                                        // for the columns it contains.
                                        csvProfile = newProfileList.Find(profile => profile.ProfileName.Equals(profileName));
                                    }
                                    else
                                    {
                                        csvProfile.ProfileName = profileName;
                                        csvProfile.ID = ++importedProfileID;
                                    }

                                    // Each column is applied only when the line has it; on an
                                    // existing object, columns the line leaves off keep their old
                                    // values.
                                    if (columns.Length > IMPORTED_PROFILE_CSV_POS_APN)
                                    {
                                        csvProfile.APN = columns[IMPORTED_PROFILE_CSV_POS_APN];
                                    }
                                    if (columns.Length > IMPORTED_PROFILE_CSV_POS_USERNAME)
                                    {
                                        csvProfile.UserName = columns[IMPORTED_PROFILE_CSV_POS_USERNAME];
                                    }
                                    if (columns.Length > IMPORTED_PROFILE_CSV_POS_PASSWORD)
                                    {
                                        csvProfile.Password = columns[IMPORTED_PROFILE_CSV_POS_PASSWORD];
                                    }
                                    if (columns.Length > IMPORTED_PROFILE_CSV_POS_IP)
                                    {
                                        csvProfile.StaticIP = columns[IMPORTED_PROFILE_CSV_POS_IP];
                                    }
                                    if (columns.Length > IMPORTED_PROFILE_CSV_POS_DNS)
                                    {
                                        csvProfile.DNS = columns[IMPORTED_PROFILE_CSV_POS_DNS];
                                    }
                                    if (columns.Length > IMPORTED_PROFILE_CSV_POS_DNS2)
                                    {
                                        csvProfile.DNS2 = columns[IMPORTED_PROFILE_CSV_POS_DNS2];
                                    }
                                    if (columns.Length > IMPORTED_PROFILE_CSV_POS_AUTH_PROTOCOL)
                                    {
                                        csvProfile.AuthProtocol = MbmFramework.Profile.GetAuthProtocol(columns[IMPORTED_PROFILE_CSV_POS_AUTH_PROTOCOL]);
                                    }

                                    // Objects updated in place are already held by
                                    // importedProfiles or newProfileList, so adding them again
                                    // would list them twice.
                                    if(!isImportedOverwriteConflict && !isDoubleConflict)
                                    {
                                        newProfileList.Add(csvProfile);
                                    }
                                }
                            }
                            else
                            {
                                // An empty name stops reading the rest of the file; the result is
                                // discarded after the loop.
                                isIncompleteProfile = true;
                                MbmFramework.Debug.Log(Debug.Severity.ERROR, "Profile name is missing.");
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The loop goes on after this, but nothing assigns newProfileList
                            // again, so the method returns null.
                            newProfileList = null;

                            MbmFramework.Debug.LogException(ex
                                , "Exception when trying to parse Imported profile list: {0}", path);
                        }
                    }
                }
            }

            // An empty name gives a null result and a corrupt flag, and the ref strings keep the
            // values passed in.
            if (isIncompleteProfile == true)
            {
                corruptFile = true;
                newProfileList = null;
            }
            else
            {
                if (conflictProfilesSB.Length > 0)
                {
                    alreadyExistingProfiles = conflictProfilesSB.ToString();
                }
                if (overwrittenProfilesSB.Length > 0)
                {
                    overwrittenProfiles = overwrittenProfilesSB.ToString();
                }
            }
            return newProfileList;
        }

        /// <summary>
        /// Loads the store, or returns an empty list if it does not exist; lines without a comma
        /// are skipped. Each loaded ID that is higher than the counter raises importedProfileID.
        /// </summary>
        public List<CsvProfile> ReadImportedProfilesFile()
        {
            List<CsvProfile> profileList = new List<CsvProfile>();

            if (!File.Exists(IMPORTED_PROFILE_LIST_FILE_PATH))
            {
                return profileList;
            }

            using (StreamReader sr = new StreamReader(IMPORTED_PROFILE_LIST_FILE_PATH))
            {
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();

                    if (line.Contains(','))
                    {
                        string[] columns = line.Split(',');

                        try
                        {
                            CsvProfile profile = new CsvProfile();
                            // Column 0 holds the ID; a value that does not parse leaves the ID at
                            // 0.
                            int.TryParse(columns[IMPORTED_PROFILE_CSV_POS_PROFILE_NAME], out profile.ID);
                            // The +1 offsets skip the ID column, so the name is column 1. It
                            // always exists because the line contains a comma.
                            profile.ProfileName = columns[IMPORTED_PROFILE_CSV_POS_PROFILE_NAME + 1];
                            if (columns.Length > IMPORTED_PROFILE_CSV_POS_APN + 1)
                            {
                                profile.APN = columns[IMPORTED_PROFILE_CSV_POS_APN + 1];
                            }
                            if (columns.Length > IMPORTED_PROFILE_CSV_POS_USERNAME + 1)
                            {
                                profile.UserName = columns[IMPORTED_PROFILE_CSV_POS_USERNAME + 1];
                            }
                            if (columns.Length > IMPORTED_PROFILE_CSV_POS_PASSWORD + 1)
                            {
                                profile.Password = columns[IMPORTED_PROFILE_CSV_POS_PASSWORD + 1];
                            }
                            if (columns.Length > IMPORTED_PROFILE_CSV_POS_IP + 1)
                            {
                                profile.StaticIP = columns[IMPORTED_PROFILE_CSV_POS_IP + 1];
                            }
                            if (columns.Length > IMPORTED_PROFILE_CSV_POS_DNS + 1)
                            {
                                profile.DNS = columns[IMPORTED_PROFILE_CSV_POS_DNS + 1];
                            }
                            if (columns.Length > IMPORTED_PROFILE_CSV_POS_DNS2 + 1)
                            {
                                profile.DNS2 = columns[IMPORTED_PROFILE_CSV_POS_DNS2 + 1];
                            }
                            if (columns.Length > IMPORTED_PROFILE_CSV_POS_AUTH_PROTOCOL + 1)
                            {
                                profile.AuthProtocol = MbmFramework.Profile.GetAuthProtocol(columns[IMPORTED_PROFILE_CSV_POS_AUTH_PROTOCOL + 1]);
                            }

                            // Keeps the counter at the highest ID seen, so later imports number
                            // above every stored profile.
                            if (profile.ID > importedProfileID)
                            {
                                importedProfileID = profile.ID;
                            }

                            profileList.Add(profile);
                        }
                        catch (Exception ex)
                        {
                            // A line that throws is logged and skipped, and the other lines are
                            // still loaded.
                            MbmFramework.Debug.LogException(ex
                                , "Exception when trying to parse Imported profile list: {0}", IMPORTED_PROFILE_LIST_FILE_PATH);
                        }
                    }
                }
            }

            return profileList;
        }

        /// <summary>
        /// Replaces the whole store with the given list; FileMode.Create truncates an existing
        /// file.
        /// </summary>
        public void WriteProfileCSV(List<CsvProfile> profileList)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(IMPORTED_PROFILE_LIST_FILE_PATH, FileMode.Create);

                if (fs == null)
                {
                    return;
                }

                using(StreamWriter sw = new StreamWriter(fs))
                {
                    string line;

                    foreach(CsvProfile profile in profileList)
                    {
                        line = string.Empty;
                        // Writes nine columns in the order ReadImportedProfilesFile reads them.
                        // Null values become empty columns, and AuthProtocol is written in its
                        // string form and read back through GetAuthProtocol.
                        line += profile.ID + ",";
                        line += profile.ProfileName + ",";
                        line += profile.APN + ",";
                        line += profile.UserName + ",";
                        line += profile.Password + ",";
                        line += profile.StaticIP + ",";
                        line += profile.DNS + ",";
                        line += profile.DNS2 + ",";
                        line += profile.AuthProtocol;
                        sw.WriteLine(line);
                    }
                }
            }
            catch (Exception e)
            {
                Calvalin.Mbm.MbmFramework.Debug.LogException(e, "Exception when writing imported profile list. {0}", IMPORTED_PROFILE_LIST_FILE_PATH);
            }
            finally
            {
                // Closes the stream in the finally block, so it is also closed when opening the
                // writer or writing throws.
                if (fs != null)
                {
                    fs.Close();
                }
            }

        }

        /// <summary>
        /// Exact, case-sensitive ordinal match, so "Home" and "home" are different names. The name
        /// from the file has been trimmed, but stored names are compared as they are.
        /// </summary>
        private bool FindProfileConflict(string profileName, List<CsvProfile> profileList)
        {
            return profileList.Exists(p => p.ProfileName.Equals(profileName));
        }
    }
}
