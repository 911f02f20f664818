/*
 * Before form type 153 loads, merges items from an XML layout into the form and places the added
 * label and combo box under existing items. It then lifts both onto one row just above item "91".
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            #region FormUpdater
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", pUID: "User Defaults");
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"),itemEvent.CurrentForm.Items.Item("39"));
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"),itemEvent.CurrentForm.Items.Item("36"));
            var item = itemEvent.CurrentForm.Items.Item("stdProLbl");
            // Overrides the vertical position set by the call above. With item "91" at Top 200 and
            // Height 14, the label's Top becomes 200 - 14 - 1 = 185.
            item.Top = itemEvent.CurrentForm.Items.Item("91").Top-itemEvent.CurrentForm.Items.Item("91").Height-1;
            // Keeps the combo box on the same row as the label.
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;

            #endregion
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches on the numeric FormType, agreeing with the "153" in the EnableEvent
            // attribute.
            return itemEvent.FormType == 153;
        }
    }
}
