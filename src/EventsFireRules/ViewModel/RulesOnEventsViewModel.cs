using System;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UiBuilder;
using iLogic;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    /// <summary>
    /// One tab of the dialog: every event of the model as a group, even when it has no rules, so
    /// rules can be dropped on it.
    /// </summary>
    internal class RulesOnEventsViewModel : RulesOnEventsThemeViewModel
    {
        private readonly RulesOnEvents rulesOnEvents;

        internal RulesOnEventsViewModel(RulesOnEvents rulesOnEvents, FilePermissionStatus permissionStatus,
            RulesSourceViewModel rulesSource, bool isThisDocument, RuleConnector ruleConnector)
        {
            this.rulesOnEvents = rulesOnEvents;
            DocumentTypes = rulesOnEvents.DocumentType;
            HaveWritePermission = permissionStatus == FilePermissionStatus.Writable;
            RulesSource = rulesSource;
            IsThisDocument = isThisDocument;
            RuleConnector = ruleConnector;
            foreach (RulesOnEvent rulesOnEvent in rulesOnEvents.Events)
            {
                Events.Add(new RulesOnEventViewModel(rulesOnEvent));
            }
        }

        public InventorDocumentTypes DocumentTypes { get; }

        public bool HaveWritePermission { get; }

        /// <summary>True for the tab of the document being edited, false for the global tabs.</summary>
        public bool IsThisDocument { get; }

        public RulesSourceViewModel RulesSource { get; }

        public RuleConnector RuleConnector { get; }

        public ObservableCollection<RulesOnEventViewModel> Events { get; } = new();

        /// <summary>The tab's own rules; inherited ones are not counted.</summary>
        public int TotalRuleCount => Events.Sum(group => group.OwnRules.Count());

        /// <summary>
        /// Shows the own rules of the wider tabs, event by event, as inherited rules.
        /// </summary>
        internal void SetInheritedRules(params RulesOnEventsViewModel[] widerTabs)
        {
            foreach (RulesOnEventViewModel group in Events)
            {
                group.SetInheritedRules(widerTabs
                    .SelectMany(tab => tab.Events.Where(other => other.EventName == group.EventName))
                    .SelectMany(other => other.OwnRules)
                    .Select(rule => rule.ModelRule));
            }
        }

        /// <summary>
        /// Item1 is a new model with the tab's own rules; Item2 is true if it differs from the
        /// model the tab was made from.
        /// </summary>
        internal Tuple<RulesOnEvents, bool> BackToModel()
        {
            RulesOnEvents result = new RulesOnEvents(DocumentTypes);
            result.Events.Clear();
            foreach (RulesOnEventViewModel group in Events)
            {
                RulesOnEvent rulesOnEvent = new RulesOnEvent(group.EventName);
                rulesOnEvent.Rules.AddRange(group.OwnRules.Select(rule => rule.ModelRule));
                result.Events.Add(rulesOnEvent);
            }
            return new Tuple<RulesOnEvents, bool>(result, Describe(result) != Describe(rulesOnEvents));
        }

        private static string Describe(RulesOnEvents model) =>
            string.Join("\n", model.Events.Select(rulesOnEvent => rulesOnEvent.EventName + ": " +
                string.Join("|", rulesOnEvent.Rules.Select(rule => (rule.IsInternal ? "rule " : "file ") + rule.Name))));
    }
}
