/*
 * When a form of type 943 closes, looks up its UID in the employee master data form's binding map
 * and closes the form bound to it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.SAP.Branches
{
    [EnableEvent("943")]
    class BranchesEventHandler : ApplicationItemEvent
    {
        public BranchesEventHandler()
        {

        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is swallowed, so a bound form that is
            // already gone never disrupts this close.
            try {
                // Closing a form with no entry in the map does nothing.
                if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                    var form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                    if (form != null) form.Close();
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
