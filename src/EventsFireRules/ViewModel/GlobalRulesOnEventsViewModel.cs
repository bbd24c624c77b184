/*
 * Builds one RulesOnEventsViewModel for each document type in the global rules model and turns the
 * edited view models back into a model. Every child view model shares the same permission status,
 * rule source and rule connector. BackToModel skips children without write permission, leaves out
 * those that end up with no rules, and reports whether any child changed. The children sit in a
 * collection keyed by document type.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UiBuilder;
using iLogic;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    internal class GlobalRulesOnEventsViewModel : RulesOnEventsThemeViewModel
    {
        public RulesOnEventsByDocumentTypeViewModel RulesByDocumentType { get; set; }

        public GlobalRulesOnEventsViewModel(GlobalRulesOnEvents globalRulesModel, FilePermissionStatus permissionStatus, RulesSourceViewModel rulesSource, RuleConnector ruleConnector)
        {
            RulesByDocumentType = new RulesOnEventsByDocumentTypeViewModel();
            foreach (RulesOnEvents rulesOnEvents in globalRulesModel.RulesByDocumentType)
            {
                RulesOnEventsViewModel ruleViewModel = new RulesOnEventsViewModel(rulesOnEvents, permissionStatus, rulesSource, false, ruleConnector);
                RulesByDocumentType.Add(ruleViewModel);
            }
        }

        #region BackToModel
        /// <summary>
        /// Example: with three children where one is read-only, one is now empty but changed, and
        /// one has unchanged rules, the result holds one entry and the flag is true. The read-only
        /// child can neither add an entry nor set the flag. TotalRuleCount is read after that
        /// child's BackToModel call.
        /// </summary>
        internal Tuple<GlobalRulesOnEvents, bool> BackToModel()
        {
            GlobalRulesOnEvents globalRulesModel = new GlobalRulesOnEvents();

            bool rulesChanged = false;
            foreach (RulesOnEventsViewModel ruleViewModel in RulesByDocumentType)
            {
                if (ruleViewModel.HaveWritePermission)
                {
                    Tuple<RulesOnEvents, bool> rulesResult = ruleViewModel.BackToModel();

                    if (ruleViewModel.TotalRuleCount > 0)
                    {
                        globalRulesModel.Add(rulesResult.Item1);
                    }

                    if (rulesResult.Item2)
                    {
                        rulesChanged = true;
                    }
                }
            }
            return new Tuple<GlobalRulesOnEvents, bool>(globalRulesModel, rulesChanged);
        }
        #endregion BackToModel

    }

    /// <summary>
    /// Being a KeyedCollection, Add throws when a second view model has the same document type.
    /// </summary>
    class RulesOnEventsByDocumentTypeViewModel : KeyedCollection<InventorDocumentTypes, RulesOnEventsViewModel>
    {
        #region GetKeyForItem
        protected override InventorDocumentTypes GetKeyForItem(RulesOnEventsViewModel item)
        {
            // A null item is keyed as UnknownOrUnsaved.
            if (item == null)
            {
                return InventorDocumentTypes.UnknownOrUnsaved;
            }
            return item.DocumentTypes;
        }
        #endregion GetKeyForItem
    }
}
