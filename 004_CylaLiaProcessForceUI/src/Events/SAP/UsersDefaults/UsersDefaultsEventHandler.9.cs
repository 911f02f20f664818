/*
 * Before the User Defaults form (type 153) loads, merges items from an XML form definition into it
 * and lays out the added label and combo box. The combo-select handler has no body, so selecting a
 * value does nothing here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
                // Places the label below item "39" and the combo below item "36". Their Top is
                // reassigned afterwards, which overrides the vertical placement from these calls.
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
                var lableItem = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // Puts the label directly above item "91" with a gap of 1. For example, item 91 at
                // Top 200 with Height 14 gives Top 185.
                lableItem.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = lableItem.Top;



            }
            catch
            {
                throw;
            }
        }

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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Checks the numeric form type, matching the 153 in EnableEvent.
                return (itemEvent.FormType == 153);
            }
            catch
            {
                throw;
            }
        }
    }
}
