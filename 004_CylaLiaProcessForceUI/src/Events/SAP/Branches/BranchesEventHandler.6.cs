/*
 * When a form of type 943 closes, closes whatever form the employee master data form's branch
 * bindings map to the closing form's UID; HandleEvent matches the string form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using PostSharp.Patterns.Diagnostics;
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
                        // Forms absent from the bindings are left alone, and any exception raised
                        // by the lookup or the close is caught and dropped.
                        if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                        {
                            var form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                            form?.Close();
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
