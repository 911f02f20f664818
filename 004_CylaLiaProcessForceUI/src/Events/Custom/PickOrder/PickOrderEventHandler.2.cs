/*
 * Before the pick-order form closes, the form whose UID is stored in its "AssgForm" user data
 * source is closed too, and any error is ignored; picker clicks only run the base handling.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    [EnableEvent("DORBEFEN_PickOrder")]
    class PickOrderEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);

            try
            {
                // Trim strips surrounding whitespace so the stored value can be used as a form
                // UID.
                string AssignedFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("AssgForm").Value.Trim();
                Core.Connection.ConnectionHolder.Application.Forms.Item(AssignedFormUID).Close();
            }
            catch
            {
                // A failed lookup or close is swallowed so this form still closes.
                ;
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedBefore(FormUID, ref itemEvent);
        }
    }
}
