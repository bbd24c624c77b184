// Stand-in for the maker's rules library: the model of rules attached to document events, the
// sources of rules (rules of the document, external rule files), the document types, and the
// connector that opens a rule for editing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using iLogic;

namespace iLogic
{
    [Flags]
    public enum InventorDocumentTypes
    {
        UnknownOrUnsaved = 0,
        Part = 1,
        Assembly = 2,
        Drawing = 4,
        AllDocuments = Part | Assembly | Drawing
    }

    public enum FilePermissionStatus
    {
        Writable,
        ReadOnly
    }

    /// <summary>Where the document and its workspace lie; rule file paths are resolved against them.</summary>
    public class DocumentAndWorkspacePaths
    {
    }
}

namespace Autodesk.iLogic.UiBuilder
{
    /// <summary>Opens a rule for editing, in the way the dialog's caller hands in.</summary>
    public class RuleConnector
    {
        private readonly Action<string> _editRule;
        private readonly Action<string> _editExternalRule;

        public RuleConnector(Action<string> editRule, Action<string> editExternalRule)
        {
            _editRule = editRule;
            _editExternalRule = editExternalRule;
        }

        public void EditRule(string ruleName) => _editRule(ruleName);

        public void EditExternalRule(string fileName) => _editExternalRule(fileName);
    }
}

namespace Autodesk.iLogic.Core.EventsFireRules.Model
{
    /// <summary>A rule run by an event: a rule of the document by name, or an external rule file.</summary>
    public class RuleOnEvent
    {
        public RuleOnEvent(string name, bool isInternal)
        {
            Name = name;
            IsInternal = isInternal;
        }

        public RuleOnEvent(RuleOnEvent other) : this(other.Name, other.IsInternal)
        {
        }

        /// <summary>The rule's name, or the file name of an external rule.</summary>
        public string Name { get; }

        public bool IsInternal { get; }
    }

    /// <summary>One event and the rules it runs, in order.</summary>
    public class RulesOnEvent
    {
        public RulesOnEvent(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; }

        public List<RuleOnEvent> Rules { get; } = new List<RuleOnEvent>();
    }

    /// <summary>The rules on every event of one document type.</summary>
    public class RulesOnEvents
    {
        private static readonly string[] EventsOfAllDocuments =
            { "After Open Document", "New Document", "Before Save Document", "After Save Document", "Close Document" };

        public RulesOnEvents(InventorDocumentTypes documentType)
        {
            DocumentType = documentType;
            foreach (string eventName in EventNames(documentType))
            {
                Events.Add(new RulesOnEvent(eventName));
            }
        }

        public InventorDocumentTypes DocumentType { get; }

        public List<RulesOnEvent> Events { get; } = new List<RulesOnEvent>();

        public RulesOnEvent this[string eventName] => Events.First(e => e.EventName == eventName);

        /// <summary>The events that a document type offers.</summary>
        public static IEnumerable<string> EventNames(InventorDocumentTypes documentType)
        {
            IEnumerable<string> names = EventsOfAllDocuments;
            if (documentType == InventorDocumentTypes.Part || documentType == InventorDocumentTypes.AllDocuments)
                names = names.Append("Part Geometry Change");
            if (documentType == InventorDocumentTypes.Assembly || documentType == InventorDocumentTypes.AllDocuments)
                names = names.Append("Component Change");
            if (documentType == InventorDocumentTypes.Drawing || documentType == InventorDocumentTypes.AllDocuments)
                names = names.Append("Drawing View Change");
            return names;
        }
    }

    /// <summary>The rules on events kept for all documents, and for each document type.</summary>
    public class GlobalRulesOnEvents
    {
        public List<RulesOnEvents> RulesByDocumentType { get; } = new List<RulesOnEvents>();

        public void Add(RulesOnEvents rulesOnEvents) => RulesByDocumentType.Add(rulesOnEvents);
    }

    public class RuleInDocument
    {
        public RuleInDocument(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>A node of the external rules tree: a folder, whose children are folders or rules.</summary>
    public class ExternalRuleItem
    {
        public ExternalRuleItem(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ObservableCollection<ExternalRuleItem> Children { get; } = new ObservableCollection<ExternalRuleItem>();
    }

    /// <summary>A leaf of the external rules tree: a rule file.</summary>
    public class ExternalRule : ExternalRuleItem
    {
        public ExternalRule(string fileName) : base(Path.GetFileNameWithoutExtension(fileName))
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }

    public class ExternalRulesSource
    {
        public ICollection<ExternalRuleItem> RuleItems { get; } = new ObservableCollection<ExternalRuleItem>();
    }

    public class RulesInDocumentSource
    {
        public List<RuleInDocument> Rules { get; } = new List<RuleInDocument>();
    }

    public static class RuleFilenameUtil
    {
        private static readonly string[] RuleExtensions = { ".vb", ".txt" };

        /// <summary>True for the path of a rule file: a name, no invalid characters, a rule file's extension.</summary>
        public static bool IsValidRuleName(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                return false;
            return Path.GetFileNameWithoutExtension(path).Length > 0
                   && RuleExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
        }
    }
}
