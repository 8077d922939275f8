/*
 * Keeps a per-repository dictionary of named settings in memory. It is read from an XML file in
 * the user's desktop app-data folder when the object is constructed, and written back only when
 * Save is called. Values such as AuthToken are stored as strings encrypted with
 * Utility.EncryptString and decrypted on each read. Load, Save and every getter catch exceptions,
 * log them to ErrorLog and fall back to empty settings or the supplied default, so a missing or
 * malformed file never reaches the caller as an exception.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Solbenex.Components.Common;
using Solbenex.Components.Crypto;
using Solbenex.Repository;

namespace LanviRo.Model.Implementation
{
    /// <summary>
    /// Stores some miscellaneous properties that are specific to a device+user+library.
    /// </summary>
    internal class DeviceSettings
    {
        /// <summary>
        /// Passed with the repository to GetDatabaseFilename, so each repository gets its own
        /// settings file name.
        /// </summary>
        public const string DEVICE_SETTINGS_EXT = "settings.xml";

        private readonly IMediaRepository repository;
        /// <summary>
        /// Values are typed as object; the getters cast them back on read, and an entry of the
        /// wrong type yields the caller's default.
        /// </summary>
        private readonly SerializableDictionary<string, object> settings;

        /// <summary>
        /// Loads the device settings for the repository specified.
        /// </summary>
        /// <param name="repository">The repository that the device settings are stored.</param>
        public DeviceSettings(IMediaRepository repository)
        {
            this.repository = repository;
            // The file is read only here; later changes stay in memory until Save writes the whole
            // dictionary.
            settings = Load();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the auth token for the device.
        /// </summary>
        public string AuthToken
        {
            // An unset, null or undecryptable token reads as the empty string.
            get { return GetEncrypted("AuthToken", ""); }
            // Assigning null stores a null entry, which later reads back as "".
            set { SetEncrypted("AuthToken", value); }
        }

        #endregion

        /// <summary>
        /// Saves the device settings.
        /// </summary>
        public void Save()
        {
            try
            {
                string filename = GetSettingsFilePath();
                // Deleting first means OpenWrite starts from an empty file, so a shorter
                // dictionary leaves no bytes of the old content behind.
                File.Delete(filename);
                using(Stream stream = File.OpenWrite(filename))
                {
                    var xs = new XmlSerializer(typeof (SerializableDictionary<string, object>));
                    xs.Serialize(stream, settings);
                }
            }
            catch(Exception e)
            {
                // A failure is only logged; the in-memory settings stay as they are, and a later
                // Save writes them again.
                ErrorLog.Default.WriteError(e, "DeviceSettings.Save");
            }
        }

        /// <summary>
        /// Turns decrypted text into the stored value's type; the string overload of GetEncrypted
        /// passes the identity function.
        /// </summary>
        private delegate T ParseHandler<T>(string value);

        #region Get/Set methods

        private T Get<T>(string key, T defaultValue)
        {
            var value = defaultValue;
            try
            {
                if(settings.ContainsKey(key))
                {
                    // A stored value of another type makes this cast throw; the catch below logs
                    // it and the default is returned.
                    value = (T) settings[key];
                }
            }
            catch(Exception e)
            {
                ErrorLog.Default.WriteError(e, "DeviceSettings.Get");
            }
            return value;
        }

        private void SetEncrypted<T>(string key, T value)
        {
            string encrypted = null;
            if(value != null)
            {
                // The value goes through ToString before encryption, so reading a non-string type
                // back needs a ParseHandler that parses that text.
                encrypted = Utility.EncryptString(value.ToString());
            }
            settings[key] = encrypted;
        }

        #endregion

        #region Encrypted support

        private string GetEncrypted(string key, string defaultValue)
        {
            return GetEncrypted(key, defaultValue, strValue => strValue);
        }

        private T GetEncrypted<T>(string key, T defaultValue, ParseHandler<T> parse)
        {
            var value = defaultValue;
            try
            {
                // Null stands for both a missing key and a stored null; either way defaultValue is
                // returned without decrypting.
                string encrypted = Get<string>(key, null);
                if(encrypted != null)
                {
                    // A decryption or parse exception is logged below and leaves defaultValue as
                    // the result.
                    value = parse(Utility.DecryptString(encrypted));
                }
            }
            catch(Exception e)
            {
                ErrorLog.Default.WriteError(e, "DeviceSettings.GetEncrypted");
            }
            return value;
        }

        #endregion

        /// <summary>
        /// Load the settings as in the saved file. 
        /// </summary>
        /// <returns>
        /// The settings that were found, or empty settings when the file was not found.
        /// </returns>
        private SerializableDictionary<string, object> Load()
        {
            var returner = new SerializableDictionary<string, object>();
            try
            {
                string filename = GetSettingsFilePath();
                // Without a file the empty dictionary is returned, and the first Save creates the
                // file.
                if(File.Exists(filename))
                {
                    using(Stream stream = File.OpenRead(filename))
                    {
                        var xs = new XmlSerializer(typeof (SerializableDictionary<string, object>));
                        returner = (SerializableDictionary<string, object>) xs.Deserialize(stream);
                    }
                }
            }
            catch(Exception e)
            {
                // A corrupt file also ends with empty settings, so the token reads as "" until it
                // is set again.
                ErrorLog.Default.WriteError(e, "DeviceSettings.Load");
            }
            return returner;
        }

        private string GetSettingsFilePath()
        {
            // The file sits directly in the app-data folder; the repository only decides its name.
            string appData = CommonFunctions.GetUserDesktopAppDataPath();
            return Path.Combine(appData, Utilities.GetDatabaseFilename(repository, DEVICE_SETTINGS_EXT));
        }
    }
}
