using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.iLogic.CommonUI.UI;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    /// <summary>
    /// Base of the Event Triggers view models: change notification, and the names of the rule
    /// images for the current theme.
    /// </summary>
    public class RulesOnEventsThemeViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string ThemeName => ThemeState.IsDarkTheme ? "Dark" : "Light";

        public string RuleImageSource => "Rule" + ThemeName + ".png";

        public string CodeblocksRuleImageSource => "CodeblocksRule" + ThemeName + ".png";
    }
}
