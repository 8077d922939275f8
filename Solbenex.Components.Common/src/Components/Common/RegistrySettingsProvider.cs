/*
 * Stores application settings for the current user in one registry key rather than a config file.
 * Reading fills each setting from the registry value of the same name, and saving writes back only
 * the settings marked dirty.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using Microsoft.Win32;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Keeps user settings as values of the current user's registry key
	/// Software\lanviRo\Settings, one value a setting holding its serialized text, so that every
	/// version and copy of the program shares them.
	/// </summary>
	public class RegistrySettingsProvider : SettingsProvider
	{
		private const string SettingsKey = @"Software\lanviRo\Settings";

		public override string ApplicationName
		{
			get { return "lanviRo"; }
			set { }
		}

		public override void Initialize(string name, NameValueCollection config)
		{
			// The base initializer rejects a null or empty name, so a default name is supplied.
			base.Initialize(string.IsNullOrEmpty(name) ? "RegistrySettingsProvider" : name, config);
		}

		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
		{
			SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
			// OpenSubKey returns null when the key doesn't exist yet, as on a first run, and every
			// setting then keeps its default value.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
			{
				foreach (SettingsProperty property in properties)
				{
					SettingsPropertyValue value = new SettingsPropertyValue(property);
					// A value that is missing or is not a string is skipped, leaving the
					// property's default.
					string stored = key == null ? null : key.GetValue(property.Name) as string;
					if (stored != null)
					{
						value.SerializedValue = stored;
					}
					value.IsDirty = false;
					values.Add(value);
				}
			}
			return values;
		}

		public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
			{
				foreach (SettingsPropertyValue value in values)
				{
					if (value.IsDirty)
					{
						object serialized = value.SerializedValue;
						// A null serialized value is stored as an empty string. Other values are
						// written as invariant-culture text, so reading them back doesn't depend
						// on the user's locale.
						key.SetValue(value.Name, serialized == null ? string.Empty : Convert.ToString(serialized, System.Globalization.CultureInfo.InvariantCulture));
						value.IsDirty = false;
					}
				}
			}
		}
	}
}
