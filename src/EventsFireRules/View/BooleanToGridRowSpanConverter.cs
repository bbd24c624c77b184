/*
 * Maps a boolean to a WPF grid row span for data binding: true gives a span of 1 and false a span
 * of 2.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.iLogic.UI.EventsFireRules.View
{
	public class BooleanToGridRowSpanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 2;
		}

		/// <summary>
		/// Converting back returns null for every input, so only source-to-target binding works.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Not supported.
			return null;
		}
	}
}
