/*
 * Serves as the base of a rule row inside one event's group. It keeps the model rule, the group it
 * sits in and a selection flag that notifies bindings. New rules are inserted through the parent
 * group, at the position just after this row.
 */
using Autodesk.iLogic.Core.EventsFireRules.Model;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    /// <summary>
    /// A rule shown under an event's group.
    /// </summary>
    internal abstract class BaseRuleOnEventViewModel : RulesOnEventsThemeViewModel
    {
        protected readonly RuleOnEvent ruleOnEvent;
        /// <summary>
        /// This field is not readonly because RulesOnEventViewModel.InsertRule resets it when a row
        /// lands in a group.
        /// </summary>
        protected RulesOnEventViewModel parent;
        private bool isSelected;

        protected BaseRuleOnEventViewModel(RuleOnEvent rule, RulesOnEventViewModel parent)
        {
            ruleOnEvent = rule;
            this.parent = parent;
        }

        public RulesOnEventViewModel Parent
        {
            get => parent;
            internal set => parent = value;
        }

        public RuleOnEvent ModelRule => ruleOnEvent;

        public string RuleName => ruleOnEvent.Name;

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The event is raised only on a real change, so setting the same value again
                // notifies no binding.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// This is false unless a subclass overrides it, and the inherited row here does not.
        /// </summary>
        public virtual bool SupportsContextMenu => false;

        internal void AddInternalRuleAfterThis(RuleInDocument rule)
        {
            // The new rule goes just after this row. If the row is not in its parent, IndexOf
            // gives -1 and the rule goes to index 0.
            parent.AddRule(parent.IndexOf(this) + 1, new RuleOnEvent(rule.Name, true));
        }

        internal void AddRuleFileAfterThis(string fileName)
        {
            // The false marks the name as a rule file, not a rule of the document.
            parent.AddRule(parent.IndexOf(this) + 1, new RuleOnEvent(fileName, false));
        }
    }

    /// <summary>
    /// A rule that a wider tab holds, shown read-only: it can't be moved, copied or deleted here.
    /// </summary>
    internal class InheritedRuleOnEventViewModel : BaseRuleOnEventViewModel
    {
        internal InheritedRuleOnEventViewModel(RuleOnEvent rule, RulesOnEventViewModel parent)
            : base(rule, parent)
        {
        }
    }
}
