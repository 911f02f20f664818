/*
 * When a type 943 form closes, closes the form bound to it in the employee master data form's
 * branch bindings, so the two close together. Any exception from the lookup or the close is caught
 * and discarded.
 */
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.Branches
{
    [EnableEvent("943")]
    class BranchesEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The bindings map is keyed by the closed form's UID and yields the UID of the
                // form to close; unbound forms are skipped.
                if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                    var employeesForm = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                    if (employeesForm != null)
                    {
                        employeesForm.Close();
                    }
                }
            }
            catch
            {

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Compares the string FormTypeEx against the same value given in the EnableEvent
            // attribute.
            return itemEvent.FormTypeEx == "943";
        }



    }
}
