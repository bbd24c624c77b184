/*
 * Code-behind for a WPF control showing rules in tree views, plus a string-to-integer value
 * converter. Mouse-down records the press point and the pressed tree item; mouse-move starts a
 * drag from that item once the system drag distance is passed, and only when the DataContext
 * grants write permission. Drag-enter and drag-over decide between copy, move or no effect, and
 * the drop handler passes the dragged rule or file names to the group or rule under the pointer.
 * Double clicks and the Open command send the selected rule to the editor through
 * RuleEditorConnector. The Delete command removes the selected rule after moving the selection to
 * a neighbour.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System;
using Autodesk.iLogic.Core.EventsFireRules.Model;
using Autodesk.iLogic.UI.EventsFireRules.ViewModel;
using Autodesk.iLogic.UI.Utility;
using Binding = System.Windows.Data.Binding;

namespace Autodesk.iLogic.UI.EventsFireRules.View;

/// <summary>
/// Interaction logic for RulesOnEventsForAllControl.xaml
/// </summary>
public partial class RulesOnEventsForAllControl
{
    /// <summary>
    /// Mouse position at left-button press, taken relative to the root because GetPosition is given
    /// null; later moves are measured against it to detect a drag.
    /// </summary>
    private Point startPoint;

    /// <summary>
    /// Item under the press, saved at mouse-down so the drag carries the pressed item rather than
    /// whatever the pointer is over once the threshold is passed.
    /// </summary>
    private TreeViewItem _mouseDownItem;

    public RulesOnEventsForAllControl()
    {
        InitializeComponent();
    }

    internal Action ConfigDialogLauncher { get; set; }

    /// <summary>
    /// False whenever the DataContext is not a RulesOnEventsViewModel, which blocks both drag
    /// starts and Delete.
    /// </summary>
    private bool HaveWritePermission =>
        DataContext is RulesOnEventsViewModel rulesOnEventsViewModel && rulesOnEventsViewModel.HaveWritePermission;

    private void TreePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        startPoint = e.GetPosition(null);
        // Null when the press is not inside a TreeViewItem, which keeps TreeMouseMove from
        // starting any drag.
        _mouseDownItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);
    }

    private void TreeMouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            Point endPoint = e.GetPosition(null);
            Vector dragVector = startPoint - endPoint;

            // Either axis is enough: if the horizontal minimum were 4 and the pointer moved 5
            // pixels left and 0 down, the X component is 5, so the drag starts.
            if (Math.Abs(dragVector.X) >= SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(dragVector.Y) >= SystemParameters.MinimumVerticalDragDistance)
            {
                if (sender is not TreeView
                    || _mouseDownItem == null)
                {
                    return;
                }

                // The item's data decides the payload type, and DraggedDataIsUsable and
                // DropTreeDrop look for that same type; items holding any other data start no
                // drag.
                if (_mouseDownItem.DataContext is RuleOnEventViewModel ruleOnEvent)
                {
                    DoDragDrop(_mouseDownItem, new DataObject(ruleOnEvent));
                }
                else if (_mouseDownItem.DataContext is RuleInDocument internalRule)
                {
                    DoDragDrop(_mouseDownItem, new DataObject(internalRule));
                }
                else if (_mouseDownItem.DataContext is ExternalRule externalRule)
                {
                    DoDragDrop(_mouseDownItem, new DataObject(externalRule));
                }
            }
        }
    }

    private void DoDragDrop(TreeViewItem treeViewItem, DataObject dragData)
    {
        if (HaveWritePermission)
        {
            // DragDrop.DoDragDrop returns only when the drag ends; Copy and Move are both offered
            // so the target can pick between them based on Ctrl.
            DragDrop.DoDragDrop(treeViewItem, dragData, DragDropEffects.Copy | DragDropEffects.Move);
        }
    }

    private void DropTreeDragEnter(object sender, DragEventArgs e)
    {
        // Rejects payloads this control cannot use and events whose Source is not the element the
        // handler is attached to. DragOver recomputes the effect on every move.
        if (DraggedDataIsUsable(e) == false || sender != e.Source)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }
    }

    private void DropTreeDragOver(object sender, DragEventArgs e)
    {
        // Ctrl turns the drag into a copy; otherwise it is a move. Files from outside are only
        // ever added, so they are always a copy. Only applies when the source allowed Copy, which
        // every drag started here does.
        if ((e.AllowedEffects & DragDropEffects.Copy) == DragDropEffects.Copy)
        {
            if (DraggedDataIsUsable(e))
            {
                if (e.KeyStates.HasFlag(DragDropKeyStates.ControlKey)
                    || e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            // Handled is set only inside the Copy branch; when the source does not allow Copy,
            // this handler leaves the effect as it was.
            e.Handled = true;
        }
    }

    /// <summary>
    /// Accepts the rule types dragged from these trees and file-drop data from outside; the drop
    /// handler keeps only the files that pass the rule-name check.
    /// </summary>
    private bool DraggedDataIsUsable(DragEventArgs e)
    {
        if (e.Data.GetDataPresent(typeof(RuleOnEventViewModel))
            || e.Data.GetDataPresent(typeof(InheritedRuleOnEventViewModel))
            || e.Data.GetDataPresent(typeof(RuleInDocument))
            || e.Data.GetDataPresent(typeof(ExternalRule))
            || e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns an empty list when the data holds no file-name array; otherwise it keeps, in dropped
    /// order, the names that RuleFilenameUtil.IsValidRuleName accepts.
    /// </summary>
    private IList<string> ValidFilenames(DragEventArgs e)
    {
        if (e.Data.GetData(DataFormats.FileDrop, true) is not string[] droppedFiles)
        {
            return new List<string>();
        }

        List<string> result = new(droppedFiles.Length);
        foreach (string droppedFile in droppedFiles)
        {
            if (RuleFilenameUtil.IsValidRuleName(droppedFile))
            {
                result.Add(droppedFile);
            }
        }

        return result;
    }

    private void DropTreeDrop(object sender, DragEventArgs e)
    {
        // A drop that lands outside any tree item has no target and changes nothing.
        TreeViewItem treeViewItem = WpfUtil.FindAncestor<TreeViewItem>(
            (DependencyObject)e.OriginalSource);

        if (treeViewItem == null)
        {
            return;
        }

        // The item's Header is the bound data. A group target receives the rule inside the group,
        // and a rule target receives it right after that rule.
        RulesOnEventViewModel dropTargetGroup = treeViewItem.Header as RulesOnEventViewModel;
        BaseRuleOnEventViewModel dropTargetRule = treeViewItem.Header as BaseRuleOnEventViewModel;

        if (e.Data.GetDataPresent(typeof(RuleOnEventViewModel)))
        {
            // The effect is worked out again from Ctrl at drop time, using the same rule as
            // DropTreeDragOver, and is reported back to the drag source.
            if (e.KeyStates.HasFlag(DragDropKeyStates.ControlKey))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.Move;
            }

            RuleOnEventViewModel droppedRule =
                e.Data.GetData(typeof(RuleOnEventViewModel)) as RuleOnEventViewModel;

            if (droppedRule == null)
            {
                return;
            }

            if (dropTargetGroup != null)
            {
                if (e.Effects == DragDropEffects.Copy)
                {
                    droppedRule.CopyToOtherParent(dropTargetGroup);
                }
                else
                {
                    droppedRule.MoveToOtherParent(dropTargetGroup);
                }

                e.Handled = true;
            }
            else if (dropTargetRule != null)
            {
                // Dropping a rule onto itself changes nothing, but the event is still marked
                // handled.
                if (dropTargetRule != droppedRule)
                {
                    if (e.Effects == DragDropEffects.Copy)
                    {
                        droppedRule.CopyAfterOtherPosition(dropTargetRule);
                    }
                    else
                    {
                        droppedRule.MoveAfterOtherPosition(dropTargetRule);
                    }
                }

                e.Handled = true;
            }
        }
        else if (e.Data.GetDataPresent(typeof(RuleInDocument)))
        {
            // Rules from the document and external lists are always added as new entries; Ctrl
            // makes no difference in these branches.
            RuleInDocument droppedRule = e.Data.GetData(typeof(RuleInDocument)) as RuleInDocument;

            if (droppedRule == null)
            {
                return;
            }

            if (dropTargetGroup != null)
            {
                dropTargetGroup.AddInternalRule(droppedRule);
            }
            else if (dropTargetRule != null)
            {
                dropTargetRule.AddInternalRuleAfterThis(droppedRule);
            }
        }
        else if (e.Data.GetDataPresent(typeof(ExternalRule)))
        {
            ExternalRule droppedRule = e.Data.GetData(typeof(ExternalRule)) as ExternalRule;

            if (droppedRule == null)
            {
                return;
            }

            if (dropTargetGroup != null)
            {
                // External rules are passed on by file name, the same way as files dropped from
                // outside.
                dropTargetGroup.AddRuleFile(droppedRule.FileName);
            }
            else if (dropTargetRule != null)
            {
                dropTargetRule.AddRuleFileAfterThis(droppedRule.FileName);
            }
        }
        else if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            // The files are added, not moved: a move would tell the source to delete them.
            e.Effects = DragDropEffects.Copy;

            foreach (string droppedFilename in ValidFilenames(e))
            {
                if (dropTargetGroup != null)
                {
                    dropTargetGroup.AddRuleFile(droppedFilename);
                }
                else if (dropTargetRule != null)
                {
                    dropTargetRule.AddRuleFileAfterThis(droppedFilename);
                }
            }
        }
    }

    /// <summary>
    /// Selecting the right-clicked item makes the context-menu commands, which read SelectedItem,
    /// act on that item; Handled stops further handling of this press.
    /// </summary>
    private void TreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        TreeViewItem item = VisualUpwardSearch(e.OriginalSource as DependencyObject);
        if (item != null)
        {
            item.Focus();
            item.IsSelected = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// Climbs visual parents until it reaches a TreeViewItem or runs out of parents; a null start,
    /// such as an OriginalSource that is not a DependencyObject, gives null.
    /// </summary>
    private static TreeViewItem VisualUpwardSearch(DependencyObject source)
    {
        while (source is not null and not TreeViewItem)
            source = VisualTreeHelper.GetParent(source);

        return source as TreeViewItem;
    }

    /// <summary>
    /// Uses the tree's selected item rather than the element under the pointer; the editor call
    /// does nothing when the DataContext is not a RulesOnEventsViewModel, because the connector is
    /// then left null.
    /// </summary>
    private void rulesOnEventsTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        BaseRuleOnEventViewModel rule = GetSelectedRule<BaseRuleOnEventViewModel>(sender);

        if (rule == null)
        {
            return;
        }

        new RuleEditorConnector(DataContext as RulesOnEventsViewModel).EditRule(rule);
    }

    private void inDocumentRulesSourceTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        RuleInDocument rule = GetSelectedRule<RuleInDocument>(sender);

        if (rule == null)
        {
            return;
        }

        new RuleEditorConnector(DataContext as RulesOnEventsViewModel).EditRule(rule);
    }

    private void externalRulesSourceTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        ExternalRule externalRule = GetSelectedRule<ExternalRule>(sender);

        if (externalRule == null)
        {
            return;
        }

        new RuleEditorConnector(DataContext as RulesOnEventsViewModel).EditRule(externalRule);
    }

    private void LaunchConfigButton_OnClick(object sender, RoutedEventArgs e)
    {
        ConfigDialogLauncher?.Invoke();
    }

    private void DeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        // Only RuleOnEventViewModel entries can be deleted, and only with write permission;
        // source-list rules and other entry types keep the command disabled.
        e.CanExecute = HaveWritePermission && GetSelectedRule<RuleOnEventViewModel>(sender) != null;
    }

    private void DeleteExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        RuleOnEventViewModel rule = GetSelectedRule<RuleOnEventViewModel>(sender);

        if (rule != null)
        {
            // The selection moves to a neighbour before the deletion so that a rule stays selected
            // afterwards; nextRule is null when no other rule is available.
            RuleOnEventViewModel nextRule = rule.Parent.GetNextOrPreviousRule(rule);
            if (nextRule != null)
            {
                nextRule.IsSelected = true;
            }

            rule.Delete();
        }
    }

    private void OpenCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute =
            GetSelectedRule<BaseRuleOnEventViewModel>(sender) != null
            || GetSelectedRule<RuleInDocument>(sender) != null
            || GetSelectedRule<ExternalRule>(sender) != null;
    }

    private void OpenExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        // Checks run in the same order as OpenCanExecute, and the first type that matches is
        // opened.
        if (GetSelectedRule<BaseRuleOnEventViewModel>(sender) is { } rule)
        {
            new RuleEditorConnector(DataContext as RulesOnEventsViewModel).EditRule(rule);
        }
        else if (GetSelectedRule<RuleInDocument>(sender) is { } ruleInDocument)
        {
            new RuleEditorConnector(DataContext as RulesOnEventsViewModel).EditRule(ruleInDocument);
        }
        else if (GetSelectedRule<ExternalRule>(sender) is { } externalRule)
        {
            new RuleEditorConnector(DataContext as RulesOnEventsViewModel).EditRule(externalRule);
        }
    }

    /// <summary>
    /// Null when the sender is not a TreeView or when the selected item is not of type T.
    /// </summary>
    private static T GetSelectedRule<T>(object sender) where T : class
    {
        if (sender is not TreeView treeView)
        {
            return null;
        }

        return treeView.SelectedItem as T;
    }
}

/// <summary>
/// Null maps to 1 in one direction and to "1" in the other. Convert parses with the invariant
/// culture, so "12" becomes 12, and text that is not an integer makes int.Parse throw.
/// </summary>
public class StringToIntegerConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        if (value == null)
            return 1;
        return int.Parse(value.ToString(), CultureInfo.InvariantCulture);
    }

    public object ConvertBack(object value, Type targetType, object parameter,
        CultureInfo culture)
    {
        if (value == null)
            return "1";
        return value.ToString();
    }
}
