/*
 * When an employee departments form closes, it also closes the form bound to it. The closing
 * form's UID is looked up in EmployeeMasterDataForm.EmployeeDepartmentsFormBindings, and the UID
 * stored there is closed through the SAP application. Any exception raised while doing this is
 * swallowed.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent(SAPObjectIds.EmployeeDepartments)]
    class DepartmentsEventHandler : ApplicationItemEvent
    {
        public DepartmentsEventHandler()
        {

        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Departments forms with no entry in the bindings close without any further
                // action.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    var sapForm = Connection.ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (sapForm != null)
                        sapForm.Close();
                }
            }
            catch { }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of the EmployeeDepartments type are accepted.
            if (itemEvent.FormTypeEx == SAPObjectIds.EmployeeDepartments)
                return true;
            return false;
        }
    }
}
