/*
 * Customizes form type 20700 before it loads. It merges an XML layout into the form, then places
 * the items "stdProLbl" and "stdProCbx" under existing items, and finally sets both to the same
 * height just below item "1320000001". HandleEvent limits this handler to that form type.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

    [EnableEvent("20700")]
    internal class UsersEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the positioning calls, which look up "stdProLbl" and "stdProCbx" by ID
            // on the updated form.
            FormUpdater.UpdateFormEx(
                itemEvent.CurrentForm,
                itemEvent.FormTypeEx,
                "UI\\Forms\\SAP\\Users\\DORBEFEN_Users.xml",
                "Users - Setup");
            ItemPositioning.PositionFirstItemUnderTheSecond(
                itemEvent.CurrentForm.Items.Item("stdProLbl"),
                itemEvent.CurrentForm.Items.Item("8"),
                true,
                true);
            ItemPositioning.PositionFirstItemUnderTheSecond(
                itemEvent.CurrentForm.Items.Item("stdProCbx"),
                itemEvent.CurrentForm.Items.Item("18"),
                true,
                true);

            // This overrides the vertical position set above. For example, if item "1320000001"
            // has Top 100 and Height 14, both items get Top 115.
            itemEvent.CurrentForm.Items.Item("stdProLbl").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top
                                                                + itemEvent.CurrentForm.Items.Item("1320000001").Height
                                                                + 1;
            itemEvent.CurrentForm.Items.Item("stdProCbx").Top = itemEvent.CurrentForm.Items.Item("1320000001").Top
                                                                + itemEvent.CurrentForm.Items.Item("1320000001").Height
                                                                + 1;
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This is true only for form type 20700, the same value given to EnableEvent.
            var result = itemEvent.FormType == 20700;

            return result;
        }
    }
}
