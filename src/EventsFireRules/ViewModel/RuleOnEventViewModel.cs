/*
 * A rule entry inside a RulesOnEventViewModel group that can be deleted, moved or copied. Moves
 * take this entry out of its parent and insert it into the target group, while copies insert a
 * deep copy and leave this entry where it is. A drop on a group puts the rule at index 0, and a
 * drop on a rule puts it right after that rule.
 */
using System;
using Autodesk.iLogic.Core.EventsFireRules.Model;

namespace Autodesk.iLogic.UI.EventsFireRules.ViewModel
{
    class RuleOnEventViewModel : BaseRuleOnEventViewModel
    {
        #region ViewModel
        #region Constructor
        internal RuleOnEventViewModel(RuleOnEvent rule, RulesOnEventViewModel parent)
            : base(rule, parent)
        {
        }
        #endregion Constructor

        public override bool SupportsContextMenu
        {
            get
            {
                return true;
            }
        }
        #endregion ViewModel

        #region Copy
        internal RuleOnEventViewModel DeepCopy()
        {
            // The copy wraps a new RuleOnEvent built from this rule's model and starts with this
            // entry's Parent; the copy methods then insert it into the target group.
            return new RuleOnEventViewModel(new RuleOnEvent(this.ruleOnEvent), Parent);
        }
        #endregion Copy

        #region Delete
        internal void Delete()
        {
            parent.RemoveRule(this);
        }
        #endregion Delete

        #region MoveAfterOtherPosition
        internal void MoveAfterOtherPosition(BaseRuleOnEventViewModel otherRuleBase)
        {
            RulesOnEventViewModel otherParentRuleOnEvent = otherRuleBase.Parent;
            // The index is read after this rule is removed, since the removal moves the target up
            // one when both rules share a parent and this one sits above it.
            parent.RemoveRule(this);
            // Example: in a group A, B, C where this is A and the target is C, removal leaves B,
            // C. The index of C is then 1, so A is inserted at 2, giving B, C, A.
            int newIndex = otherParentRuleOnEvent.IndexOf(otherRuleBase);
            otherParentRuleOnEvent.InsertRule(newIndex + 1, this);
        }
        #endregion MoveAfterOtherPosition

        #region MoveToOtherParent
        internal void MoveToOtherParent(RulesOnEventViewModel otherParent)
        {
            parent.RemoveRule(this);
            // A move onto a group puts the rule first in that group.
            otherParent.InsertRule(0, this);
        }
        #endregion MoveToOtherParent

        #region CopyAfterOtherPosition
        internal void CopyAfterOtherPosition(BaseRuleOnEventViewModel otherRuleBase)
        {
            RulesOnEventViewModel otherParentRuleOnEvent = otherRuleBase.Parent;
            // The original stays in place, so the index can be read directly: copying A after B in
            // A, B, C inserts at index 2, giving A, B, A-copy, C.
            int newIndex = otherParentRuleOnEvent.IndexOf(otherRuleBase);
            otherParentRuleOnEvent.InsertRule(newIndex + 1, DeepCopy());
        }
        #endregion CopyAfterOtherPosition

        #region CopyToOtherParent
        internal void CopyToOtherParent(RulesOnEventViewModel otherParent)
        {
            otherParent.InsertRule(0, DeepCopy());
        }
        #endregion CopyToOtherParent
    }
}
