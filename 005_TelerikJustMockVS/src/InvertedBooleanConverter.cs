/*
 * WPF binding converter that negates a boolean in both directions; the unboxing cast throws if the
 * value is not a bool.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.JustMock.VS
{
	public class InvertedBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}
		
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}
	}
}
