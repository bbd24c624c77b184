/*
 * Opens rules in the rule editor through a RuleConnector, which comes either directly or from a
 * RulesOnEventsViewModel. When there is no connector, every EditRule overload does nothing. Rules
 * stored in the document are opened by name and external rules by file name.
 */
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UiBuilder;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    class RuleEditorConnector
    {
        #region Fields
        private readonly RuleConnector ruleConnector;
        #endregion Fields

        #region Constructor
        internal RuleEditorConnector(RuleConnector ruleConnector)
        {
            this.ruleConnector = ruleConnector;
        }

        internal RuleEditorConnector(RulesOnEventsViewModel rulesOnEventsViewModel)
        {
            // With a null view model the connector stays null, which turns every EditRule call
            // into a no-op.
            if (rulesOnEventsViewModel != null)
            {
                ruleConnector = rulesOnEventsViewModel.RuleConnector;
            }
        }
        #endregion Constructor

        #region Launching Rule Editor
        internal void EditRule(BaseRuleOnEventViewModel ruleOnEventViewModel)
        {
            if (ruleConnector == null)
            {
                return;
            }

            // The model's IsInternal flag picks the editor call, and both calls are passed
            // RuleName.
            if (ruleOnEventViewModel.ModelRule.IsInternal)
            {
                ruleConnector.EditRule(ruleOnEventViewModel.RuleName);
            }
            else
            {
                ruleConnector.EditExternalRule(ruleOnEventViewModel.RuleName);
            }
        }

        internal void EditRule(RuleInDocument ruleInDoc)
        {
            ruleConnector?.EditRule(ruleInDoc.Name);
        }

        internal void EditRule(ExternalRule externalRule)
        {
            ruleConnector?.EditExternalRule(externalRule.FileName);
        }
        #endregion Launching Rule Editor
    }
}
