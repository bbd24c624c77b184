/*
 * Builds the dialog's tabs from the two models. The global view model is made first and then
 * topped up so that the all-documents, part, assembly and drawing tabs each exist. The tab for
 * this document is built on its own. Each update method copies the current own rules of wider tabs
 * into a tab as inherited rows: part, assembly and drawing tabs take them from the all-documents
 * tab, and this document takes them from that tab and from its own type's tab.
 * WriteChangesBackToModel turns the tabs back into new models and stores them with their changed
 * flags.
 */
using System;
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UiBuilder;
using iLogic;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    /// <summary>
    /// The five tabs of the dialog: all documents, parts, assemblies and drawings from the global
    /// model, and this document from its own model.
    /// </summary>
    internal class RulesOnEventsAllListsViewModel : RulesOnEventsThemeViewModel
    {
        private readonly GlobalRulesOnEventsViewModel globalRules;
        /// <summary>
        /// This field is not readonly because ReplaceRulesOnEventsForThisDocument swaps in a tab
        /// made elsewhere.
        /// </summary>
        private RulesOnEventsViewModel rulesForThisDocument;

        internal RulesOnEventsAllListsViewModel(GlobalRulesOnEvents globalRulesModel, FilePermissionStatus globalPermissionStatus,
            RulesOnEvents thisDocumentRulesModel, FilePermissionStatus thisDocumentPermissionStatus,
            RulesSourceViewModel rulesSource, RuleConnector ruleConnector)
        {
            globalRules = new GlobalRulesOnEventsViewModel(globalRulesModel, globalPermissionStatus, rulesSource, ruleConnector);
            // A type that the global model holds no rules for still gets its tab.
            foreach (InventorDocumentTypes documentType in new[] { InventorDocumentTypes.AllDocuments, InventorDocumentTypes.Part,
                         InventorDocumentTypes.Assembly, InventorDocumentTypes.Drawing })
            {
                // For example, a global model holding only an all-documents entry gets empty part,
                // assembly and drawing tabs here. These use the global permission and are not
                // marked as this document's tab.
                if (!globalRules.RulesByDocumentType.Contains(documentType))
                {
                    globalRules.RulesByDocumentType.Add(new RulesOnEventsViewModel(new RulesOnEvents(documentType),
                        globalPermissionStatus, rulesSource, false, ruleConnector));
                }
            }
            rulesForThisDocument = new RulesOnEventsViewModel(thisDocumentRulesModel, thisDocumentPermissionStatus,
                rulesSource, true, ruleConnector);

            // These calls run after the loop, so that each tab the getters look up by type exists.
            UpdatePartInheritedRules();
            UpdateAssemblyInheritedRules();
            UpdateDrawingInheritedRules();
            UpdateThisDocumentInheritedRules();
        }

        public RulesOnEventsViewModel RulesForAll => globalRules.RulesByDocumentType[InventorDocumentTypes.AllDocuments];
        public RulesOnEventsViewModel RulesForParts => globalRules.RulesByDocumentType[InventorDocumentTypes.Part];
        public RulesOnEventsViewModel RulesForAssemblies => globalRules.RulesByDocumentType[InventorDocumentTypes.Assembly];
        public RulesOnEventsViewModel RulesForDrawings => globalRules.RulesByDocumentType[InventorDocumentTypes.Drawing];

        public RulesOnEventsViewModel RulesForThisDocument
        {
            get => rulesForThisDocument;
            // The change is raised so that bindings move to the new tab.
            private set
            {
                rulesForThisDocument = value;
                OnPropertyChanged();
            }
        }

        /// <summary>The global model written back and whether it changed; null until written.</summary>
        internal Tuple<GlobalRulesOnEvents, bool> GlobalRulesResult { get; private set; }

        /// <summary>This document's model written back and whether it changed; null until written.</summary>
        internal Tuple<RulesOnEvents, bool> ThisDocumentRulesResult { get; private set; }

        internal void WriteChangesBackToModel()
        {
            GlobalRulesResult = globalRules.BackToModel();
            // Only own rows are written back. Inherited rows stay with the tabs that own them.
            ThisDocumentRulesResult = RulesForThisDocument.BackToModel();
        }

        /// <summary>
        /// Keeps the given tab for this document in new lists, such as those a config dialog made.
        /// </summary>
        internal void ReplaceRulesOnEventsForThisDocument(RulesOnEventsViewModel rulesOnEventsForThisDocument)
        {
            RulesForThisDocument = rulesOnEventsForThisDocument;
            // The new tab gets its inherited rows from the present global tabs.
            UpdateThisDocumentInheritedRules();
        }

        /// <summary>
        /// This copies All's own rules as they are now, so a later change to All shows here only
        /// after the method runs again.
        /// </summary>
        internal void UpdatePartInheritedRules() => RulesForParts.SetInheritedRules(RulesForAll);

        internal void UpdateAssemblyInheritedRules() => RulesForAssemblies.SetInheritedRules(RulesForAll);

        internal void UpdateDrawingInheritedRules() => RulesForDrawings.SetInheritedRules(RulesForAll);

        internal void UpdateThisDocumentInheritedRules()
        {
            InventorDocumentTypes documentType = RulesForThisDocument.DocumentTypes;
            // The all-documents type is skipped so that All's rules are not passed twice. For a
            // part document, All's rules come first and then the part tab's rules, in the order
            // that SetInheritedRules joins them. A type with no global tab takes only All's rules.
            if (documentType != InventorDocumentTypes.AllDocuments && globalRules.RulesByDocumentType.Contains(documentType))
            {
                RulesForThisDocument.SetInheritedRules(RulesForAll, globalRules.RulesByDocumentType[documentType]);
            }
            else
            {
                RulesForThisDocument.SetInheritedRules(RulesForAll);
            }
        }
    }
}
