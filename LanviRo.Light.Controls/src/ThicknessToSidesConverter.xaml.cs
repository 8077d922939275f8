#region Imports

using System;
using System.Windows;
using System.Windows.Data;

#endregion

namespace LanviRo.Light.Controls
{
	#region ThicknessToSidesConverter

	/// <summary>
	/// 	Converter that takes a thickness and a specific side returning its size.
	/// </summary>
	public class ThicknessToSidesConverter : IValueConverter
	{
		#region Methods

		#region Public

		#region Implementation of IValueConverter

		/// <summary>
		/// 	Convert from Thickness to double.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed Thickness; null or another type throws.
			var thickness = (Thickness) value;
			// The parameter must not be null. Matching ignores case through the binding culture,
			// so "Top" and "TOP" both pick the top side.
			var side = parameter.ToString().ToLower(culture);

			if ( side.Equals("top") )
				return thickness.Top;
			if ( side.Equals("bottom") )
				return thickness.Bottom;
			
			if ( side.Equals("left") )
				return thickness.Left;
			
			if ( side.Equals("right") )
				return thickness.Right;

			// An unknown side name gives 0 instead of throwing.
			return 0d;
		}

		/// <summary>
		/// 	Convert back is not implemented.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion

		#endregion

		#endregion
	}

	#endregion
}
