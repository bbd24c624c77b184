/*
 * Tests the event-trigger view models by building RulesOnEvents models with named rules on one
 * event, wrapping them in the all-lists view model or in a single tab, and editing the groups by
 * adding, moving, copying and deleting rules. It then checks what WriteChangesBackToModel and
 * BackToModel return, how rules inherited from wider tabs appear, and which callback opens a rule.
 * The lookup helpers use Single, so each lookup also asserts that exactly one group or rule
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UI.EventsFireRules.ViewModel;
using Autodesk.iLogic.UiBuilder;
using iLogic;
using Xunit;

namespace RulesUi.Tests
{
    public class EventTriggersTests
    {
        /// <summary>
        /// These event names are keys for the model indexer and must equal the group EventName that
        /// Group matches on.
        /// </summary>
        private const string Open = "After Open Document";
        private const string Save = "Before Save Document";

        /// <summary>
        /// Builds a model for one document type whose single event holds the given rules in
        /// argument order.
        /// </summary>
        private static RulesOnEvents Model(InventorDocumentTypes documentType, string eventName, params string[] ruleNames)
        {
            var model = new RulesOnEvents(documentType);
            model[eventName].Rules.AddRange(ruleNames.Select(name => new RuleOnEvent(name, true)));
            return model;
        }

        /// <summary>
        /// Both the global list and this document's list are writable, so either one can report
        /// changes.
        /// </summary>
        private static RulesOnEventsAllListsViewModel Lists(GlobalRulesOnEvents global, RulesOnEvents thisDocument) =>
            new RulesOnEventsAllListsViewModel(global, FilePermissionStatus.Writable, thisDocument,
                FilePermissionStatus.Writable, null, null);

        private static RulesOnEventViewModel Group(RulesOnEventsViewModel tab, string eventName) =>
            tab.Events.Single(group => group.EventName == eventName);

        /// <summary>
        /// Searches OwnRules only, so an inherited rule with the same name never matches.
        /// </summary>
        private static RuleOnEventViewModel Own(RulesOnEventViewModel group, string ruleName) =>
            group.OwnRules.Single(rule => rule.RuleName == ruleName);

        /// <summary>
        /// Reads Rules rather than OwnRules, so inherited rules appear in the names, ahead of the
        /// own ones.
        /// </summary>
        private static IEnumerable<string> Names(RulesOnEventViewModel group) => group.Rules.Select(rule => rule.RuleName);

        [Fact]
        public void AddsMovesCopiesDeletesAndWritesRulesBack()
        {
            var global = new GlobalRulesOnEvents();
            global.Add(Model(InventorDocumentTypes.AllDocuments, "New Document", "Setup"));
            var lists = Lists(global, Model(InventorDocumentTypes.Part, Open, "A", "B"));
            var open = Group(lists.RulesForThisDocument, Open);
            var save = Group(lists.RulesForThisDocument, Save);

            // AddInternalRule puts C at the top, giving C, A, B; moving A after B then gives C, B,
            // A.
            open.AddInternalRule(new RuleInDocument("C"));
            save.AddRuleFile(@"C:\Rules\External.vb");
            Own(open, "A").MoveAfterOtherPosition(Own(open, "B"));
            Assert.Equal(new[] { "C", "B", "A" }, Names(open));

            // A move can cross groups: C leaves Open and lands after the file rule in Save, giving
            // External, C.
            Own(open, "C").MoveAfterOtherPosition(Own(save, @"C:\Rules\External.vb"));
            // The copy goes to the front of Save, giving B, External, C, while B also stays in
            // Open.
            Own(open, "B").CopyToOtherParent(save);
            Own(open, "A").Delete();
            // The results are only read after this call, which fills both result tuples.
            lists.WriteChangesBackToModel();

            var document = lists.ThisDocumentRulesResult.Item1;
            // Item2 is true because this document's rules changed.
            Assert.True(lists.ThisDocumentRulesResult.Item2);
            Assert.Equal(new[] { "B" }, document[Open].Rules.Select(rule => rule.Name));
            Assert.Equal(new[] { "B", @"C:\Rules\External.vb", "C" }, document[Save].Rules.Select(rule => rule.Name));
            Assert.Equal(new[] { true, false, true }, document[Save].Rules.Select(rule => rule.IsInternal));
            // The copied B is a separate object, not the same instance shared by both events.
            Assert.NotSame(document[Open].Rules[0], document[Save].Rules[0]);
            // The global list was never edited, so its flag stays false and its Setup rule comes
            // back unchanged.
            Assert.False(lists.GlobalRulesResult.Item2);
            Assert.Equal("Setup", lists.GlobalRulesResult.Item1.RulesByDocumentType.Single()["New Document"].Rules.Single().Name);
        }

        [Fact]
        public void BackToModelSkipsReadOnlyTypesAndLeavesOutEmptyTypes()
        {
            var global = new GlobalRulesOnEvents();
            global.Add(Model(InventorDocumentTypes.AllDocuments, Open, "Everywhere"));
            global.Add(Model(InventorDocumentTypes.Part, Open, "OnlyParts"));

            // A read-only global list returns no document types and reports no change, however
            // many types it was built with.
            var readOnly = new GlobalRulesOnEventsViewModel(global, FilePermissionStatus.ReadOnly, null, null);
            Assert.Empty(readOnly.BackToModel().Item1.RulesByDocumentType);
            Assert.False(readOnly.BackToModel().Item2);

            var writable = new GlobalRulesOnEventsViewModel(global, FilePermissionStatus.Writable, null, null);
            // An untouched writable list reports no change.
            Assert.False(writable.BackToModel().Item2);
            var parts = Group(writable.RulesByDocumentType[InventorDocumentTypes.Part], Open);
            ((RuleOnEventViewModel)parts.Rules.Single()).Delete();
            var result = writable.BackToModel();

            // Deleting the only Part rule leaves that type empty, so it is dropped and only
            // AllDocuments remains, with the change flag set.
            Assert.True(result.Item2);
            Assert.Equal(InventorDocumentTypes.AllDocuments, result.Item1.RulesByDocumentType.Single().DocumentType);
        }

        [Fact]
        public void InheritedRulesFollowTheWiderTabs()
        {
            var global = new GlobalRulesOnEvents();
            global.Add(Model(InventorDocumentTypes.Part, Open, "PartRule"));
            var lists = Lists(global, Model(InventorDocumentTypes.Part, Open, "Own"));

            // Adds rules on two wider tabs; only the All tab feeds the Parts tab, so AssemblyRule
            // never appears below.
            Group(lists.RulesForAll, Open).AddInternalRule(new RuleInDocument("Everywhere"));
            Group(lists.RulesForAssemblies, Open).AddInternalRule(new RuleInDocument("AssemblyRule"));
            // The Parts tab must be refreshed before this document's tab, which inherits from the
            // All and Parts tabs.
            lists.UpdatePartInheritedRules();
            lists.UpdateThisDocumentInheritedRules();
            // A second refresh does not duplicate the inherited rules.
            lists.UpdateThisDocumentInheritedRules();

            var partsOpen = Group(lists.RulesForParts, Open);
            // Inherited rules come before own ones: Everywhere from All, then PartRule, which the
            // Parts tab holds from the global model.
            Assert.Equal(new[] { "Everywhere", "PartRule" }, Names(partsOpen));
            Assert.IsType<InheritedRuleOnEventViewModel>(partsOpen.Rules[0]);
            var documentOpen = Group(lists.RulesForThisDocument, Open);
            Assert.Equal(new[] { "Everywhere", "PartRule", "Own" }, Names(documentOpen));
            // Inherited rules are not counted, so the count is just Own.
            Assert.Equal(1, lists.RulesForThisDocument.TotalRuleCount);
            // With no other own rule in the group, there is no neighbour; the inherited rules are
            // not offered.
            Assert.Null(documentOpen.GetNextOrPreviousRule(Own(documentOpen, "Own")));

            ((RuleOnEventViewModel)Group(lists.RulesForAll, Open).Rules.Single()).Delete();
            // The same group object picks up the removal after the refresh.
            lists.UpdatePartInheritedRules();
            Assert.Equal(new[] { "PartRule" }, Names(partsOpen));
        }

        [Fact]
        public void NextOrPreviousRuleAtTheEndsOfAGroup()
        {
            var lists = Lists(new GlobalRulesOnEvents(), Model(InventorDocumentTypes.Part, Open, "First", "Middle", "Last"));
            var open = Group(lists.RulesForThisDocument, Open);

            // The first rule gets its next neighbour and the last one its previous neighbour, so
            // both ends give Middle.
            Assert.Equal("Middle", open.GetNextOrPreviousRule(Own(open, "First")).RuleName);
            Assert.Equal("Middle", open.GetNextOrPreviousRule(Own(open, "Last")).RuleName);
        }

        [Fact]
        public void NewListsFromAConfigLauncherKeepThisDocumentsTab()
        {
            var lists = Lists(new GlobalRulesOnEvents(), Model(InventorDocumentTypes.Part, Open, "Own"));
            var newGlobal = new GlobalRulesOnEvents();
            newGlobal.Add(Model(InventorDocumentTypes.AllDocuments, Open, "NewEverywhere"));
            var newLists = Lists(newGlobal, new RulesOnEvents(InventorDocumentTypes.Part));

            // The old tab object itself is moved into the new lists, and its inherited rules are
            // rebuilt from the new global list.
            newLists.ReplaceRulesOnEventsForThisDocument(lists.RulesForThisDocument);

            Assert.Same(lists.RulesForThisDocument, newLists.RulesForThisDocument);
            Assert.Equal(new[] { "NewEverywhere", "Own" }, Names(Group(newLists.RulesForThisDocument, Open)));
        }

        [Fact]
        public void OpeningARuleGoesToTheEditorForItsKind()
        {
            var opened = new List<string>();
            // The first callback receives rule names and the second receives file names.
            var connector = new RuleConnector(name => opened.Add("rule " + name), file => opened.Add("file " + file));
            var tab = new RulesOnEventsViewModel(Model(InventorDocumentTypes.Part, Open, "Inside"),
                FilePermissionStatus.Writable, null, true, connector);
            var open = Group(tab, Open);
            open.AddRuleFile("Outside.vb");

            // An internal rule goes to the name callback and a file rule goes to the file
            // callback.
            new RuleEditorConnector(tab).EditRule(Own(open, "Inside"));
            new RuleEditorConnector(tab).EditRule(Own(open, "Outside.vb"));
            // A connector can also be built straight from the RuleConnector and handed an
            // ExternalRule.
            new RuleEditorConnector(connector).EditRule(new ExternalRule("Other.vb"));
            // With a null tab nothing is opened and nothing throws, so the list stays at three
            // entries.
            new RuleEditorConnector((RulesOnEventsViewModel)null).EditRule(Own(open, "Inside"));

            Assert.Equal(new[] { "rule Inside", "file Outside.vb", "file Other.vb" }, opened);
        }
    }
}
