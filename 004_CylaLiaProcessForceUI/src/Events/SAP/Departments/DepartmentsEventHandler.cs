/*
 * When a form of type "942" closes, looks up its UID in the EmployeeDepartmentsFormBindings map
 * held by EmployeeMasterDataForm and, if an entry exists, closes the form whose UID the map stores
 * for it. Any failure during the lookup or the close is silently ignored.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    internal class DepartmentsEventHandler : ApplicationItemEvent
    {
        public DepartmentsEventHandler() : base()
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The ContainsKey guard keeps the indexer below from throwing for department forms
                // that have no binding entry.
                if (CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    var parentFormUID = CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData.EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID];
                    var parentForm = ConnectionHolder.Application.Forms.Item(parentFormUID);
                    if (parentForm != null)
                        parentForm.Close();
                }
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "942";
        }
    }
}
