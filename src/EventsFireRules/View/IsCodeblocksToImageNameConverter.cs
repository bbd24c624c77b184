using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

using ViewModel = Autodesk.iLogic.UI.EventsFireRules.ViewModel;

namespace Autodesk.iLogic.UI.EventsFireRules.View
{
	/// <summary>
	/// Converts a boolean value, indicating if a rule is codeblocks or not,
	/// to a name that we can use to locate an image file.
	/// </summary>
	internal class IsCodeblocksToImageNameConverter : IValueConverter
	{
		/// <summary>
		/// Created on first use and then shared by every converter instance.
		/// </summary>
		private static ViewModel.RulesOnEventsThemeViewModel _themeViewModel;

		private static ViewModel.RulesOnEventsThemeViewModel ThemeViewModel
		{
			get
			{
				if (_themeViewModel == null)
					_themeViewModel = new ViewModel.RulesOnEventsThemeViewModel();

				return _themeViewModel;
			}
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// False selects the plain rule image and true the codeblocks image.
			if (!System.Convert.ToBoolean(value))
				return ThemeViewModel.RuleImageSource;
			else
				return ThemeViewModel.CodeblocksRuleImageSource;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Round-trips only by comparing against the codeblocks image source, so any other
			// value, including the plain image, gives false.
			if (value == null)
				return false;
			else
				return ((value as string) == ThemeViewModel.CodeblocksRuleImageSource);
		}
	}
}
