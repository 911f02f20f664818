/*
 * Handles item events on the scrap reason form. When choose-from-list "CFL_1" returns, it copies
 * the Code and Name of the first selected row into the form's reason group fields through a scrap
 * reasons document bean. It then moves the form into update mode so the change can be saved.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonEventHandler : ApplicationItemEvent
    {

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                // With no selection there is nothing to copy, so the form stays unchanged.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                var form = itemEvent.CurrentForm;
                var value = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var value2 = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);

                // The bean is first filled from the form, so writing it back keeps the user's
                // other entries and overwrites only the two group fields.
                IScrapReasons header = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ScrapReasons) as IScrapReasons;
                (header as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                header.U_ReasonGroup = value;
                header.GroupName = value2;
                (header as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                // Only OK mode is switched, so a form in add mode stays a new record.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                    form.Mode = BoFormMode.fm_UPDATE_MODE;

            }
        }
    }
}
