/*
 * Copies the group picked in the CFL_1 choose-from-list into the scrap reason code form. The
 * form's values are read into a scrap reason document, its group code and name are replaced, and
 * the document is written back, so the other fields keep their unsaved values.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    using API.Documents;
    using API.Core.Factory;
    using Core.UI.Attributes;
    using Core.UI.Events;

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
                // A closed or cancelled list gives no selection, so the form is left as it is.
                if (itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }

                var currentForm = itemEvent.CurrentForm;
                // Only row 0 is read, so any further selected rows are ignored.
                var groupCode = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var groupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);

                var scrapReason = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ScrapReason) as IScrapReasons);
                (scrapReason as API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);

                scrapReason.U_ReasonGroup = groupCode;
                scrapReason.GroupName = groupName;

                (scrapReason as API.Core.UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                // Moving from OK to update mode marks the form as changed so the new group gets
                // saved.
                if (currentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) currentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }

        }
    }
}
