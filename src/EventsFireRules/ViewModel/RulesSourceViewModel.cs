/*
 * Wraps the rule sources for binding: external rule items, rules stored in the document, and the
 * document and workspace paths. RulesSourceViewModel only bundles the two source view models with
 * the paths. When a source model is null, its collection property stays null. The document's rules
 * are copied into a new ObservableCollection, so later changes to the model's list do not show up
 * in it, while the external items are taken from the model's RuleItems property as they are.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UiBuilder;
using iLogic;
using IO = System.IO;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    public class ExternalRulesSourceViewModel : RulesOnEventsThemeViewModel
    {
        public ICollection<ExternalRuleItem> RuleItems { get; private set; }

        #region Constructor

        public ExternalRulesSourceViewModel(ExternalRulesSource rules)
        {
            if (rules != null)
                RuleItems = rules.RuleItems;
        }

        #endregion Constructor
    }

    public class RulesInDocumentSourceViewModel : RulesOnEventsThemeViewModel
    {
        public ObservableCollection<RuleInDocument> Rules { get; private set; }

        #region Constructor
        public RulesInDocumentSourceViewModel(RulesInDocumentSource rules)
        {
            if (rules != null)
                this.Rules = new ObservableCollection<RuleInDocument>(rules.Rules);
        }
        #endregion Constructor
    }

    public class RulesSourceViewModel : RulesOnEventsThemeViewModel
    {
        #region Properties

        public RulesInDocumentSourceViewModel RulesInDocument { get; private set; }
        public ExternalRulesSourceViewModel ExternalRules { get; private set; }
        public DocumentAndWorkspacePaths DocumentAndWorkspacePaths { get; private set; }

        #endregion Properties

        #region Constructor

        public RulesSourceViewModel(RulesInDocumentSourceViewModel rulesInDocument, ExternalRulesSourceViewModel externalRules, DocumentAndWorkspacePaths documentAndWorkspacePaths)
        {
            RulesInDocument = rulesInDocument;
            ExternalRules = externalRules;
            DocumentAndWorkspacePaths = documentAndWorkspacePaths;
        }

        #endregion Constructor
    }
}
