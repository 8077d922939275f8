/*
 * Converts a Rect into a Thickness with top margin Rect.Top and right margin minus Rect.Right;
 * only one-way binding is supported, so ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace LanviRo.Light
{
  public class CaptionButtonRectToMarginConverter : IValueConverter
  {
    public object Convert (object value, Type targetType, object parameter,
      CultureInfo culture) {
      Rect rect = (Rect)value;
      // A negative right margin lets the element extend past its container's right edge by
      // rect.Right; e.g. Rect(10, 4, 40, 20) has Right 50 and gives Thickness(0, 4, -50, 0).
      return new Thickness (0, rect.Top, -rect.Right, 0);
    }
    public object ConvertBack (object value, Type targetType, object parameter,
      CultureInfo culture) {
      throw new NotSupportedException ();
    }
  }
}
