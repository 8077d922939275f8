#region Imports

using System;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using LanviRo.Light.ViewModel;

#endregion

namespace LanviRo.Light.Controls
{
	/// <summary>
	/// 	Converter from a setting type to the minimum height of its page.
	/// </summary>
	public class SettingTypeToHeightConverter : IValueConverter
	{
		#region Constants

		// the defualt minimum height needed to properly show most pages
		/// <summary>
		/// 	Default Minimum Height.
		/// </summary>
		private const double DEFAULT_MIN_HEIGHT = 470;

		#endregion

		#region Methods

		#region Public

		#region Implementation of IValueConverter

		/// <summary>
		/// 	Convert from setting type to height.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed SettingType; null or any other type throws on the cast.
			switch ( (SettingType) value )
			{
				case SettingType.SelectSource:
					return DEFAULT_MIN_HEIGHT;

				case SettingType.NonUniqueMedia:
					return DEFAULT_MIN_HEIGHT;

				case SettingType.LicenseInformation:
				case SettingType.EULA:
					return DEFAULT_MIN_HEIGHT;

				// Any SettingType without a case throws, so each new setting type needs its own
				// case here. Every listed type currently gets 470.
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// 	Convert back is not needed as only one way binding is used.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

		#endregion

		#endregion
	}
}
