/*
 * Keeps string settings in an XML file whose name, root tag, defaults and lock object come from a
 * derived class. Get and Set load the file through GetSettingsXml, which writes defaults when the
 * file is missing and restores the backup when loading fails. Set backs the file up, saves the
 * change, and then deletes or restores the backup. Each load and save of the XML holds a named
 * system mutex.
 */
namespace Calvalin.Mbm.Settings
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Threading;
    using System.Xml.Linq;
    using Calvalin.MBM.Debug;

    internal abstract class SettingsBase
    {
        /// <summary>
        /// The name is shared, so every process using this class serializes its loads and saves
        /// through one system mutex.
        /// </summary>
        private const string mutexName = "15cd2900-917d-11de-adfa-0002a5d5c51b";
        
        protected abstract string SettingsFileName
        {
            get;
        }
        protected abstract string SettingsRootTagName
        {
            get;
        }
        protected abstract object LockSettingsObject
        {
            get;
        }
        protected abstract Dictionary<string, object> DefaultValues
        {
            get;
        }

        private string BackupSettingsFileName
        {
            get
            {
                return SettingsFileName + ".backup";
            }
        }

        /// <summary>
        /// Holds LockSettingsObject across load, change and save so two threads of this process
        /// cannot interleave updates to the file.
        /// </summary>
        internal void Set(string tag, string value)
        {
            lock (LockSettingsObject)
            {
                XElement rootElement = GetSettingsXml(tag);
                // A failed backup copy is only logged, and the save then goes ahead with nothing
                // to roll back to.
                SaveBackup();
                rootElement.Element(tag).Value = value;
                bool saved = false;
                // Use a mutex to make it thread safe
                bool createdNew;
                // Initial ownership is granted only when this call creates the mutex; otherwise
                // createdNew is false and WaitOne blocks until the other holder releases it.
                Mutex m = new Mutex(true, mutexName, out createdNew);
                if (!createdNew)
                    m.WaitOne();

                try
                {
                    rootElement.Save(SettingsFileName);
                    saved = true;
                }
                catch (Exception)
                {
                    saved = false; // Don't handle any exception here, it will be done at the end of the function
                }

                finally
                {
                    m.ReleaseMutex();
                }

                // A failed save is not reported to the caller; the previous file is restored from
                // the backup and the new value is lost.
                if (!saved)
                {
                    //The backup should be enough this time..
                    RollbackBackup();
                }
                else
                {
                    RemoveBackup();
                }
            }
        }

        internal string Get(string tag)
        {
            string returnValue;
            lock (LockSettingsObject)
            {
                XElement rootElement = GetSettingsXml(tag);
                // A tag missing from the file gets its default only in memory, so Get never writes
                // it back.
                string returnValueTemp = rootElement.Element(tag).Value;
                returnValue = returnValueTemp;

            }
            return returnValue;
        }

        private XElement GetSettingsXml(string tag)
        {
            if (!File.Exists(SettingsFileName))
            {
                //Create it then
                CreateDefaultXml();
            }
            XElement rootElement = null;
            // Each failed pass changes the file, by restoring the backup or by writing defaults,
            // so the loop ends unless writing defaults throws.
            while (rootElement == null)
            {
                bool createdNew;
                Mutex m = new Mutex(true, mutexName, out createdNew);
                if (!createdNew)
                    m.WaitOne();
                try
                {
                    rootElement = XElement.Load(SettingsFileName);
                }
                catch (Exception)
                {
                    if (File.Exists(BackupSettingsFileName))
                    {
                        // The finally still releases the mutex before retrying, and RollbackBackup
                        // deletes the backup, so a second failure writes defaults.
                        RollbackBackup();
                        //...and then just retry...
                        continue;
                    }
                    else CreateDefaultXml();
                }
                finally
                {
                    m.ReleaseMutex();
                }
            }

            //Just to make sure it is there
            if (rootElement.Element(tag) == null)
            {
                // Every tag passed to Get or Set needs an entry in DefaultValues, or this lookup
                // throws.
                rootElement.Add(new XElement(tag, DefaultValues[tag]));
            }

            return rootElement;
        }

        /// <summary>
        /// Overwrites any existing file with one child element per default; a save failure is
        /// logged and rethrown.
        /// </summary>
        private void CreateDefaultXml()
        {
             XElement rootElement = new XElement(SettingsRootTagName);
          
             foreach (string key in DefaultValues.Keys)
                rootElement.Add(new XElement(key, DefaultValues[key]));

            bool createdNew;
            Mutex m = new Mutex(true, mutexName, out createdNew);
            if (!createdNew)
                m.WaitOne();
            try
            {
                rootElement.Save(SettingsFileName);
            }
            catch (Exception e)
            {
                MbmDbg.LogException(e, Block.API, "CreateDefaultXml", "Could not save: {0}", SettingsFileName);
                throw e;
            }
            finally
            {
                m.ReleaseMutex();
            }
        }

        private void RemoveBackup()
        {
            try
            {
                File.Delete(BackupSettingsFileName);
            }
            catch (Exception e)
            {
                MbmDbg.LogException(e, Block.API, "Settings.RemoveBackup", "Exception when trying to delete backup file: {0}", BackupSettingsFileName);
            }
        }

        private void SaveBackup()
        {
            try
            {
                if (File.Exists(BackupSettingsFileName))
                {
                    File.Delete(BackupSettingsFileName);
                }
                File.Copy(SettingsFileName, BackupSettingsFileName);
            }
            catch (Exception e)
            {
                MbmDbg.LogException(e, Block.API, "Settings.SaveBackup", "Exception when trying to delete backup file: {0}", BackupSettingsFileName);
            }
        }

        /// <summary>
        /// Deletes the current file before copying the backup over it, then removes the backup.
        /// With no backup it returns early and leaves no file, so the next load writes defaults.
        /// </summary>
        private void RollbackBackup()
        {
            try
            {
                if (File.Exists(SettingsFileName))
                {
                    File.Delete(SettingsFileName);
                }
                if (!File.Exists(BackupSettingsFileName))
                {
                    //Time to panic...default is our second to last hope
                    return;
                }
                File.Copy(BackupSettingsFileName, SettingsFileName);
            }
            catch (Exception e)
            {
                MbmDbg.LogException(e, Block.API, "Settings.RollbackBackup", "Exception when trying to delete backup file: {0}", BackupSettingsFileName);
            }
            RemoveBackup();
        }

        public void ResetToDefaultSettings()
        {
            //If we created a new file it might be easier to just overwrite the existing one
            CreateDefaultXml();
        }
    }
}
