/*
 * Maps a boolean to a WPF grid row index for data binding: true gives row 1 and false gives row 0.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.iLogic.UI.EventsFireRules.View
{
	public class BooleanToGridRowConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1 : 0;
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
