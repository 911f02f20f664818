/*
 * When a form of type 942 closes, this looks up the form UID bound to it in
 * EmployeeMasterDataForm's bindings map and closes that form as well.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    using CylaLia.Core.UI.Attributes;
    using Core.Connection;

    [EnableEvent("942")]
    class DepartmentsEventHandler : ApplicationItemEvent
    {
        public DepartmentsEventHandler() : base() { }


        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // Any exception from the lookup or the close is discarded, so the close event ends
            // quietly.
            try
            {
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    var p = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    p?.Close();
                }
            }
            catch
            {

            }


        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only form type exactly 942 is claimed.
            var catched = itemEvent.FormTypeEx == "942";
            return catched;
        }
    }
}
