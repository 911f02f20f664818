/*
 * When a form of type "943" closes, its UID is looked up in
 * EmployeeMasterDataForm.EmployeeBranchesFormBindings, and the form whose UID is bound to it is
 * closed too.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Base;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;

namespace CylaLia.ProcessForce.UI.Events.SAP.Branches
{
    [EnableEvent("943")]
    class BranchesEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is swallowed, so a failure here never
            // interrupts the close event.
            try
            {
                if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                    // The dictionary maps this closing form's UID to the UID of the other form,
                    // which is fetched from the application's open forms.
                    SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                    if (form != null)
                    {
                        form.Close();
                    }
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "943";
        }
    }
}
