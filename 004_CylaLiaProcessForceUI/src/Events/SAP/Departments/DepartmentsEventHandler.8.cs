/*
 * When a form of type "942" closes, the closed form's UID is looked up in
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings. If it is bound, the employee form whose
 * UID is stored under it is closed as well.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    [LogAspect(Source = "ProcessForce/Events/SAP/DepartmentsEventHandler", AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.SAP.Departments.*")]
    internal class DepartmentsEventHandler : ApplicationItemEvent
    {
        public DepartmentsEventHandler()
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is discarded silently, so closing this
            // form never reports an error.
            try
            {
                // Checking the key first guards the indexer below, so unbound forms are skipped.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    var EmployeeForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (EmployeeForm != null)
                        EmployeeForm.Close();
                }
            }
            catch { }
        }

        /// <summary>
        /// Only exact, case-sensitive "942" matches.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "942";
        }
    }
}
