/*
 * After a form of type 943 closes, looks up its UID in the employee master data form's binding map
 * and closes the bound parent form as well; any exception from the lookup or close is swallowed.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.Attributes;
using CylaLia.Core.Connection;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Branches
{
    [EnableEvent("943")] //Branches
    class BranchesEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "943";
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // This check skips type 943 forms that were opened without a binding, so only
                // bound forms close a parent.
                if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                // The map value stored under the closing form's UID names the parent form to fetch
                // from the open application forms.
                Form parentForm = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                if (parentForm != null)
                {
                    parentForm.Close();

                }

                }
            }
            catch
            {
            }
        }
        
    }
}
