/*
 * Before the user defaults form of type 153 loads, merges the form XML into it and places the
 * custom label and combo box under items 39 and 36. It then moves both onto the same row just
 * above item 91.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

    using SAPbouiCOM;

    [EnableEvent("153")]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
            Item item = itemEvent.CurrentForm.Items.Item("stdProLbl");
            // Top is item 91's top minus its height minus 1. With Top 200 and Height 14, the label
            // lands at 185, and the combo box copies that value.
            item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 153;
        }
    }
}
