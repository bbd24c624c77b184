/*
 * Holds an event's rows in one observable list, with the inherited rows in front and the group's
 * own rows behind them. SetInheritedRules replaces the inherited block as a whole. Own rows are
 * added, inserted or removed one at a time, and InsertRule makes each inserted row point back at
 * this group.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.iLogic.Core.EventsFireRules.Model;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    /// <summary>
    /// One event's group: the rules inherited from wider tabs first, then this tab's own rules,
    /// in the order the event runs them.
    /// </summary>
    internal class RulesOnEventViewModel : RulesOnEventsThemeViewModel
    {
        internal RulesOnEventViewModel(RulesOnEvent rulesOnEvent)
        {
            EventName = rulesOnEvent.EventName;
            foreach (RuleOnEvent rule in rulesOnEvent.Rules)
            {
                Rules.Add(new RuleOnEventViewModel(rule, this));
            }
        }

        public string EventName { get; }

        public ObservableCollection<BaseRuleOnEventViewModel> Rules { get; } = new();

        /// <summary>
        /// Inherited rows derive straight from the base class, so this filter leaves them out.
        /// </summary>
        internal IEnumerable<RuleOnEventViewModel> OwnRules => Rules.OfType<RuleOnEventViewModel>();

        internal int IndexOf(BaseRuleOnEventViewModel rule) => Rules.IndexOf(rule);

        internal void RemoveRule(RuleOnEventViewModel rule)
        {
            Rules.Remove(rule);
        }

        internal void InsertRule(int index, RuleOnEventViewModel rule)
        {
            // Parent is set before the insert so that a row moved in from another group points at
            // the group it now sits in.
            rule.Parent = this;
            Rules.Insert(index, rule);
        }

        internal void AddRule(int index, RuleOnEvent rule)
        {
            InsertRule(index, new RuleOnEventViewModel(rule, this));
        }

        internal void AddInternalRule(RuleInDocument rule)
        {
            // Index 0 places the new rule ahead of any inherited rows until SetInheritedRules next
            // puts the inherited block back at the front.
            AddRule(0, new RuleOnEvent(rule.Name, true));
        }

        internal void AddRuleFile(string fileName)
        {
            AddRule(0, new RuleOnEvent(fileName, false));
        }

        /// <summary>
        /// The own rule after this one, else the one before it; null when it is the only one.
        /// </summary>
        internal RuleOnEventViewModel GetNextOrPreviousRule(RuleOnEventViewModel rule)
        {
            // Consider rows [inherited, A, B]. For B at index 2, nothing follows it, so the search
            // looks back and finds A. For A, it finds B. Inherited rows are never returned.
            int index = Rules.IndexOf(rule);
            return Rules.Skip(index + 1).OfType<RuleOnEventViewModel>().FirstOrDefault()
                   ?? Rules.Take(index).OfType<RuleOnEventViewModel>().LastOrDefault();
        }

        internal void SetInheritedRules(IEnumerable<RuleOnEvent> inheritedRules)
        {
            // ToList takes a copy first, because removing from the collection while enumerating it
            // would throw.
            foreach (var oldRule in Rules.OfType<InheritedRuleOnEventViewModel>().ToList())
            {
                Rules.Remove(oldRule);
            }
            int index = 0;
            foreach (RuleOnEvent rule in inheritedRules)
            {
                // The running index keeps the inherited rules in the order given, ahead of every
                // own row.
                Rules.Insert(index++, new InheritedRuleOnEventViewModel(rule, this));
            }
        }
    }
}
