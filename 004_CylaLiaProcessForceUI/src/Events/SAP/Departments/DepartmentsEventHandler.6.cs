/*
 * When a form of type "942" closes, this handler looks up that form's UID in
 * EmployeeMasterDataForm's binding map. It then closes the form bound to it, so closing one also
 * closes the other. HandleEvent restricts it to type "942".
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
        public DepartmentsEventHandler()
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The empty catch ignores any exception from the lookup or close, so the close event
            // always completes.
            try
            {
                // Checking the key first keeps the indexer from being hit for closed forms that
                // have no binding.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    var form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (form != null)
                    {
                        form.Close();
                    }
                }
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var isEventHandler = itemEvent.FormTypeEx == "942";
            return isEventHandler;
        }
    }
}
