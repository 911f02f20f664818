/*
 * Reacts on the form type "DORBEFEN_SCReasonCodes" when the user picks from the choose-from-list
 * "CFL_1". The first selected row's Code and Name are written into a scrap reasons document read
 * from the form. The document is then written back to the form. A form in OK mode is switched to
 * update mode afterwards.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventItems;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.ItemEvents;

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
                // With no selected objects, the handler returns and the form stays as it was.
                if (itemEvent.CFL_Event.SelectedObjects == null) return;

                var form = itemEvent.CurrentForm;
                // Only row 0 is read, so if several rows are selected, only the first is used.
                var groupCode = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var groupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);

                // The document is read from the form before the two group fields are set, so the
                // write-back starts from the form's current values.
                var document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otScrapReasonsUDO) as IScrapReasons;

                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                document.U_ReasonGroup = groupCode;
                document.GroupName = groupName;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);

                // Only OK mode is switched; a form in add or find mode keeps its mode.
                if (form.Mode == BoFormMode.fm_OK_MODE)
                {
                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
    }
}
