/*
 * Handles item events for forms of type "DORBEFEN_DTReasonCodes". When the "CFL_1"
 * choose-from-list returns a selection, the chosen Code and Name become the reason group on a down
 * time reason document. That document is filled from the form and then written back to it.
 * HandleEvent limits the handler to that form type, and OnChooseFromListAfter makes the round
 * trip.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.CustomSupport.DownTimeReason;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    using CylaLia.Core.Wrappers;
    using PostSharp.Patterns.Diagnostics;
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    [Log]
    internal class DownTimeReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DTReasonCodes";
        } // HandleEvent

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                // With no selection there is nothing to copy, so the form is left as it was.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;

                // Only row 0 is read, so if several records come back, only the first one is
                // applied.
                var code = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var name = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
                var downTimeReason = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_DTReasonCode) as IDownTimeReason;
                // The document is filled from the form first, so that writing it back changes only
                // the group code and name.
                downTimeReason.LoadFromForm(itemEvent.CurrentForm);
                downTimeReason.U_ReasonGroup = code;
                downTimeReason.GroupName = name;
                downTimeReason.LoadToForm(itemEvent.CurrentForm);
                // A form in OK mode is switched to update mode so the new group counts as a change
                // that can be saved; other modes stay as they are.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        
        }

    }
}
