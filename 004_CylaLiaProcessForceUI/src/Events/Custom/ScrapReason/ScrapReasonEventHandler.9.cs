/*
 * Handles choose-from-list picks on the scrap reason codes form: the chosen row's Code and Name
 * are set as the reason group through a scrap reason document that is filled from the form,
 * changed and written back to it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var shouldProcess = itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
            return shouldProcess;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                if (itemEvent.CFL_Event.SelectedObjects is null)
                    return;
                var oForm = itemEvent.CurrentForm;
                // Only row 0 is read, so when several rows are picked only the first one counts.
                dynamic code = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                dynamic name = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);

                // Loading from the form first keeps the other fields as entered when the document
                // is written back.
                var scrapReason = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ScrapReason) as IScrapReasons;
                (scrapReason as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                scrapReason.U_ReasonGroup = code;
                scrapReason.GroupName = name;
                (scrapReason as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                // OK mode becomes update mode so the change can be saved; add mode and other modes
                // are left alone.
                if (oForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
    }
}
