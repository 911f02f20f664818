/*
 * Before a form of type 153 loads, this handler merges extra items from an XML definition into it.
 * It then lays out the added label "stdProLbl" and combo "stdProCbx" relative to the form's
 * existing items.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.UsersDefaults
{
    [EnableEvent("153")]
    class UsersDefaultsEventHandler : ApplicationItemEvent
    {
        #region OnBeforeEvents
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This must run before the positioning lines, because they look up "stdProLbl" and
                // "stdProCbx", which this XML adds to the form.
                Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\UsersDefaults\\DORBEFEN_UsersDefaults.xml", "User Defaults");
                // Each added item is placed under an existing one, the label under "39" and the
                // combo under "36".
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProLbl"), itemEvent.CurrentForm.Items.Item("39"), true, true);
                ItemPositioning.PositionFirstItemUnderTheSecond(itemEvent.CurrentForm.Items.Item("stdProCbx"), itemEvent.CurrentForm.Items.Item("36"), true, true);
                var item = itemEvent.CurrentForm.Items.Item("stdProLbl");
                // The label's Top is set to 91.Top - 91.Height - 1. For example, with item "91" at
                // Top 200 and Height 14, the label goes to 185.
                item.Top = itemEvent.CurrentForm.Items.Item("91").Top - itemEvent.CurrentForm.Items.Item("91").Height - 1;
                // Only the vertical placement from the earlier call is overridden, so the combo
                // lines up on the label's row.
                itemEvent.CurrentForm.Items.Item("stdProCbx").Top = item.Top;


            }
            catch (Exception e)
            {

                throw;
            }
        }
        #endregion

        #region OnAfterEvents
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {

                throw;
            }
        }
        #endregion
        #region HandleEvents

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The numeric FormType is compared here, not the string FormTypeEx.
            var result = itemEvent.FormType == 153;

            try
            {


            }
            catch (Exception e)
            {
                throw;
            }
            return result;
        }
        #endregion
    }
}
