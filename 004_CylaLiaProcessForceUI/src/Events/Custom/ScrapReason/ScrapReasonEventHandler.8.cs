/*
 * Handles the choose-from-list on the scrap reason form. When list CFL_1 returns a selection, the
 * first selected row's Code and Name are written into the form through a scrap reasons document,
 * and a form in OK mode is switched to update mode so the change can be saved.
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
            var result = itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
            return result;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    var currentForm = itemEvent.CurrentForm;
                    // Only row 0 is read, so if several rows are selected the others are ignored.
                    dynamic selectedObject_Code = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                    dynamic selectedObject_Name = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);


                    // The document is filled from the form first, so writing it back keeps the
                    // values already on the form.
                    var uChild = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otScrapReasons) as IScrapReasons;
                    (uChild as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                    uChild.U_ReasonGroup = selectedObject_Code;
                    uChild.GroupName = selectedObject_Name;
                    (uChild as UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                    // Other modes, such as add mode, are left as they are.
                    if (currentForm.Mode == BoFormMode.fm_OK_MODE)
                        currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
    }
}
