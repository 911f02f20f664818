/*
 * Copies a choose-from-list pick into a scrap reason form: when list CFL_1 returns, the first
 * selected row's Code and Name become the reason group fields. The form's values are read into a
 * scrap reason object, those two fields are overwritten, and the object is written back to the
 * form.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                // A null selection, as when the list is closed without a pick, leaves the form
                // untouched.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;
                Form thisForm = itemEvent.CurrentForm;
                var reasonCode = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var groupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
                IScrapReasons scrapReason = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ptObjectSCRaesons) as IScrapReasons;
                var scrapReasonControlBean = (scrapReason as CylaLia.ProcessForce.API.Core.UIUDOBean);
                scrapReasonControlBean.LoadFromForm(itemEvent.CurrentForm);
                scrapReason.U_ReasonGroup = reasonCode;
                scrapReason.GroupName = groupName;
                scrapReasonControlBean.LoadToForm(itemEvent.CurrentForm);
                // Only OK mode is switched to update mode, so the edit can be saved; add mode
                // stays as it is.
                if (thisForm.Mode == BoFormMode.fm_OK_MODE) thisForm.Mode = BoFormMode.fm_UPDATE_MODE;

            }
        }

     }
}
