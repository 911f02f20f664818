/*
 * Copies a choose-from-list pick into the down-time reason form. When CFL_1 returns, the first
 * selected row's Code and Name become the reason's group code and group name. A bean first reads
 * the whole form so that rewriting it keeps the other fields.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonEventHandler: ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx=="DORBEFEN_DTReasonCodes";
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                 // A null selection means nothing was picked, so the form is left unchanged.
                 if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                // Only row 0 is read; any further selected rows are ignored.
                var Code = (itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0));
                var Name = (itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0));

                IDownTimeReason downtimereason = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ODTSR) as IDownTimeReason;
               
                (downtimereason as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                downtimereason.U_ReasonGroup = Code;
                downtimereason.GroupName = Name;

                (downtimereason as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                // A form in OK mode is switched to update mode so the new group can be saved.
                // Forms in other modes keep their mode.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

               
            }
        }
    }
}
