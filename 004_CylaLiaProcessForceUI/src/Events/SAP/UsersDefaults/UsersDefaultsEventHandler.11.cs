/*
 * Before the form of type 153 loads, FormUpdater applies an XML layout to it, then stdProLbl and
 * stdProCbx are placed under items 39 and 36 and raised to share one row just above item 91.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

    [EnableEvent("153")]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // This runs before the positioning steps, which look up stdProLbl and stdProCbx on the
            // same form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
            ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
            var designSwitch = itemEvent.CurrentForm.Items.Item("stdProLbl");
            // If item 91 has Top 200 and Height 14, the label gets Top 185, one unit above 91's
            // top edge; the combo then copies this Top.
            designSwitch.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = designSwitch.Top;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormType == 153);
        }
    }
}
