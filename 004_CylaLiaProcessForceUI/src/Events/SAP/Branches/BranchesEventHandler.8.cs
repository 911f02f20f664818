/*
 * When a form of type 943 closes, looks up its FormUID in the map kept on EmployeeMasterDataForm
 * and closes the form bound to it.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database.Settings;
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
        public BranchesEventHandler() { }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is swallowed, so closing this form is not
            // disturbed.
            try
            {
                if (EmployeeMasterDataForm.EmployeeBranchesFormBindings.ContainsKey(FormUID))
                {
                    // The map's value is the UID of the linked form, fetched from the
                    // application's open forms.
                    Form f = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeBranchesFormBindings[FormUID]);
                    if (f != null)
                        f.Close();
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
