using System;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace LanviRo.Desktop.Themes
{
	/// <summary>
	/// The desktop's theme values: captions, addresses, feature switches, colours and images by name.
	/// No theme pack ships with the program, so every value comes from the fallback resources the
	/// program hands over at start-up, in the culture it sets. A name the resources do not hold gives
	/// null, so callers keep their own default.
	/// </summary>
	public sealed class ThemeManager
	{
		private static readonly ThemeManager instance = new ThemeManager();

		private ThemeManager()
		{
		}

		public static ThemeManager Instance
		{
			get { return instance; }
		}

		public ResourceManager FallbackResourceManager { get; set; }

		/// <summary>
		/// Null looks values up in the thread's UI culture.
		/// </summary>
		public CultureInfo Culture { get; set; }

		public string ThemeName
		{
			get { return GetString("ThemeName"); }
		}

		public object GetObject(string name)
		{
			ResourceManager resources = FallbackResourceManager;
			if (resources == null)
				return null;
			try
			{
				return resources.GetObject(name, Culture);
			}
			catch (MissingManifestResourceException)
			{
				return null;
			}
		}

		public string GetString(string name)
		{
			object value = GetObject(name);
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// "true" or "false" in any case; anything else gives null.
		/// </summary>
		public bool? GetBoolean(string name)
		{
			object value = GetObject(name);
			if (value is bool)
				return (bool)value;
			bool result;
			if (bool.TryParse(value as string, out result))
				return result;
			return null;
		}

		/// <summary>
		/// A Color resource, or a colour written as text ("#RRGGBB" or a colour name).
		/// </summary>
		public Color? GetColor(string name)
		{
			object value = GetObject(name);
			if (value is Color)
				return (Color)value;
			string text = value as string;
			if (string.IsNullOrEmpty(text))
				return null;
			return ColorTranslator.FromHtml(text);
		}
	}
}
