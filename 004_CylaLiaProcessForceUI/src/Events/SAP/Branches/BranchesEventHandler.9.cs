/*
 * After a branches form (type 943) closes, closes the form whose UID
 * EmployeeMasterDataForm.EmployeeBranchesFormBindings maps to the closed form's UID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Branches
{
    [EnableEvent("943")]
    class BranchesEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is swallowed.
            try
            {
                // Forms without a binding are left alone, and the binding entry itself is not
                // removed here.
                if (ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                    Form frm = ConnectionHolder.Application.Forms.Item(ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                    if (frm != null)
                    {
                        frm.Close();
                    }
                }
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "943");
        }
    }
}
