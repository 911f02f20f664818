/*
 * Extends the form of type 20700 as it loads, by merging extra items from an XML layout and then
 * placing a new label and combo box among the existing items. HandleEvent limits this handler to
 * that one form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\Users\DORBEFEN_Users.xml", @"Users - Setup");
            // Places each new item relative to items 8 and 18, matching their width. The Top
            // assignments below then overwrite the vertical placement.
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("8"), isLabelPositioning: true, matchWidth: true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("18"), isLabelPositioning: true, matchWidth: true);
            // Both items get the same Top, one pixel below the bottom of item 1320000001. For
            // example, Top 100 and Height 15 give 116. These assignments run last, so they take
            // precedence over the positioning calls.
            itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top + itemEvent.CurrentForm.Items.Item("1320000001").Height + 1;
        }
        /// <summary>
        /// Left empty, so combo selections on this form get no extra handling here.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 20700; // Users - Setup
        }

    }
}
