/*
 * Handles choose-from-list results on the DORBEFEN_SCReasonCodes form. When list CFL_1 returns a
 * row, its Code and Name go into a scrap reason document's reason group fields. The document is
 * built from the form and then written back to it, and a form in OK mode is switched to update
 * mode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_1")
            {
                if (itemEvent.CFL_Event.SelectedObjects == null)
                    return;
                var form = itemEvent.CurrentForm;

                // Only the first selected row (index 0) is read.
                var group = itemEvent.CFL_Event.SelectedObjects.GetValue("Code", 0);
                var groupName = itemEvent.CFL_Event.SelectedObjects.GetValue("Name", 0);
                var test = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otScrapReason) as IScrapReasons;
      
                (test as UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                test.U_ReasonGroup = group;
                test.GroupName = groupName;
                (test as UIUDOBean).LoadToForm(itemEvent.CurrentForm);
                // Update mode marks the new group as a pending change to be saved.
                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                     form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
    }

}
