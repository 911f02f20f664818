/*
 * When a form of type 943 closes, this handler looks for that form's UID in the employee master
 * data form's shared binding map and closes the form bound to it. Any error during the lookup or
 * close is swallowed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Branches
{
    [EnableEvent("943")]
    internal class BranchesEventHandler : ApplicationItemEvent
    {
        public BranchesEventHandler()
        {

        }
         
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type 943 that are registered in the binding map have a partner to
                // close. Other forms of this type are left alone.
                if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                    Form form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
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
