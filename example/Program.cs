/*
 * Runs the Event Triggers dialog outside the host. It creates a host application, points the log
 * window at it, routes NLog output to that window and fills it with messages. It then shows the
 * dialog over lists from CreateLists and, if the dialog returns true, reads the results written
 * back into its data context and prints them with Print.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UI.EventsFireRules.View;
using Autodesk.iLogic.UI.EventsFireRules.ViewModel;
using Autodesk.iLogic.UI.Logger;
using Autodesk.iLogic.UiBuilder;
using iLogic;
using NLog;
using NLog.Config;

namespace Example
{
    /// <summary>
    /// Does the host's part: opens the rule log and the Event Triggers dialog, then prints the rules
    /// written back.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var host = new Inventor.Application();
            LoggerDockableWindow.Application = host;
            LoggerDockableWindow.ClientId = "{rules-example}";

            // Runs before the XML is parsed, because 'iLogicLogWindow' is no built-in NLog target
            // type and NLog resolves target types while it loads a configuration.
            NLogCustomizer.Initialize();
            // Sends every logger's messages at Info or above to the one window target, each as
            // time, upper-case level and text.
            LogManager.Configuration = XmlLoggingConfiguration.CreateFromXmlString(
                "<nlog><targets><target name='window' type='iLogicLogWindow' layout='${longdate} ${level:uppercase=true} ${message}' /></targets>" +
                "<rules><logger name='*' minlevel='Info' writeTo='window' /></rules></nlog>");
            Logger logger = LogManager.GetLogger("Example");
            for (int i = 1; i <= 300; i++)
            {
                logger.Info("Rule message {0}", i);
            }

            // The first callback shows a message box in place of the host's options. The second
            // builds fresh lists in the same way as the first argument. The last ignores its
            // argument.
            var dialog = new RulesOnEventsDialog(CreateLists(), "Segoe UI", 9,
                owner => MessageBox.Show("The host's security options would open here."),
                owner => CreateLists(),
                () => Console.WriteLine("The host would show the dialog's help here."),
                settings => { });
            // ShowDialog returns a nullable bool, so a closed or cancelled dialog (false or null)
            // prints nothing.
            if (dialog.ShowDialog() == true)
            {
                // The dialog's data context is the lists it wrote back, also after a config launcher.
                var lists = (RulesOnEventsAllListsViewModel)dialog.DataContext;
                // Item2 is the changed flag and Item1 the written model. The global result holds
                // one model per entry of RulesByDocumentType, so each entry is printed in turn.
                Print("Global", lists.GlobalRulesResult.Item2, lists.GlobalRulesResult.Item1.RulesByDocumentType);
                // This document's result is a single model, so it is wrapped in an array to fit
                // Print.
                Print("This document", lists.ThisDocumentRulesResult.Item2, new[] { lists.ThisDocumentRulesResult.Item1 });
            }
        }

        /// <summary>
        /// Gives the global model only an all-documents entry, with the file C:\Rules\Stamp.vb on
        /// "New Document". The lists' constructor then adds the missing part, assembly and drawing
        /// tabs as empty ones. This document is a part with the document rule "Check Size" before
        /// save.
        /// </summary>
        private static RulesOnEventsAllListsViewModel CreateLists()
        {
            var global = new GlobalRulesOnEvents();
            var allDocuments = new RulesOnEvents(InventorDocumentTypes.AllDocuments);
            // The indexer takes the first event with that name and throws if the document type
            // offers no such event. The false marks an external rule file.
            allDocuments["New Document"].Rules.Add(new RuleOnEvent(@"C:\Rules\Stamp.vb", false));
            global.Add(allDocuments);

            var thisDocument = new RulesOnEvents(InventorDocumentTypes.Part);
            thisDocument["Before Save Document"].Rules.Add(new RuleOnEvent("Check Size", true));

            var inDocument = new RulesInDocumentSource();
            inDocument.Rules.Add(new RuleInDocument("Check Size"));
            inDocument.Rules.Add(new RuleInDocument("Set Material"));
            var external = new ExternalRulesSource();
            var folder = new ExternalRuleItem("Rules");
            folder.Children.Add(new ExternalRule(@"C:\Rules\Stamp.vb"));
            external.RuleItems.Add(folder);
            var rulesSource = new RulesSourceViewModel(new RulesInDocumentSourceViewModel(inDocument),
                new ExternalRulesSourceViewModel(external), new DocumentAndWorkspacePaths());

            var connector = new RuleConnector(name => Console.WriteLine("Edit rule " + name),
                file => Console.WriteLine("Edit rule file " + file));
            return new RulesOnEventsAllListsViewModel(global, FilePermissionStatus.Writable,
                thisDocument, FilePermissionStatus.Writable, rulesSource, connector);
        }

        /// <summary>
        /// Prints one line per event, even an event with no rules. An example is "  AllDocuments,
        /// New Document: C:\Rules\Stamp.vb", since a file rule's name is its whole path.
        /// </summary>
        private static void Print(string title, bool changed, IEnumerable<RulesOnEvents> models)
        {
            Console.WriteLine(title + (changed ? " (changed):" : ":"));
            foreach (RulesOnEvents model in models)
            {
                foreach (RulesOnEvent rulesOnEvent in model.Events)
                {
                    Console.WriteLine("  " + model.DocumentType + ", " + rulesOnEvent.EventName + ": " +
                                      string.Join(", ", rulesOnEvent.Rules.ConvertAll(rule => rule.Name)));
                }
            }
        }
    }
}
