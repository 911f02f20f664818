/*
 * Copies a reason group picked from a choose-from-list into the scrap reason codes form. The
 * chosen row's Code and Name go into the form's scrap reason document, which is read from the form
 * and written back to it. The form is then marked as changed. HandleEvent limits this handler to
 * forms of that type.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var FormType = itemEvent.FormTypeEx;

            return FormType == "DORBEFEN_SCReasonCodes";
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the list with UID "CFL_1" is handled; other lists pass through untouched.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                // With no selection there is nothing to copy, so the form is left as is.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }
                else
                {
                    var selectedValues = itemEvent.CFL_Event.SelectedObjects;
                    var form = itemEvent.CurrentForm;
                    // Only the first selected row (index 0) is used, even if several were picked.
                    var groupCode = selectedValues.GetValue("Code", 0);
                    var groupName = selectedValues.GetValue("Name", 0);

                    IScrapReasons scrapReasonDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otScrapReasons) as IScrapReasons;
                    (scrapReasonDoc as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    scrapReasonDoc.U_ReasonGroup = groupCode;
                    scrapReasonDoc.GroupName = groupName;
                    (scrapReasonDoc as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                    // Moving from OK to update mode marks the form as changed so the new group can
                    // be saved; other modes such as add are left unchanged.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }
    }
}
