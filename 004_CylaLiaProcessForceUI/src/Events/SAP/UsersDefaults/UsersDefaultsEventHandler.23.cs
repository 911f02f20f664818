/*
 * Extends forms of type 153 before they load. It first applies an XML form definition, then places
 * a label and combo box under existing items "39" and "36". It then moves both onto one row just
 * above item "91". The combo-select handler has an empty body.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    using Core.UI.Attributes;
    using Core.UI.Events;
    using Core.UI.Tools;
    using Tools.FormUpdater.Engine;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("153")]
    [LogException]
    internal class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        [LogException]
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs before the lookups of "stdProLbl" and "stdProCbx" below, which need those
                // items present on the form.
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");

                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);

                var form = itemEvent.CurrentForm;
                var stdProLbl = form.Items.Item("stdProLbl");

                // The label's top is set one pixel above a height of item "91" measured up from
                // that item's top. For example, with "91" at Top 200 and Height 15, the label goes
                // to 184.
                stdProLbl.Top = form.Items.Item("91").Top - form.Items.Item("91").Height - 1;
                // The combo box takes the label's top, so the two line up on one row.
                form.Items.Item("stdProCbx").Top = stdProLbl.Top;
            }
            catch
            {
                throw;
            }
        }

        [LogException]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        [LogException]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The numeric FormType is compared here, while the attribute gives the type as the
                // string "153".
                return itemEvent.FormType == 153;
            }
            catch
            {
                throw;
            }
        }
    }
}
