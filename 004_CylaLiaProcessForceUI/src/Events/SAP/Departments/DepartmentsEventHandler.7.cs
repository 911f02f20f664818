/*
 * When a form of type "942" closes, its UID is looked up in EmployeeMasterDataForm's binding map,
 * and the form UID stored for it is closed too, so the pair closes together.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    internal class DepartmentsEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // UIDs missing from the map are ignored, and any exception from the lookup or
                // close is swallowed, so this handler never throws.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    Form empMasterDataForm = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (empMasterDataForm != null)
                        empMasterDataForm.Close();
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
          => itemEvent.FormTypeEx == "942";
    }
}
