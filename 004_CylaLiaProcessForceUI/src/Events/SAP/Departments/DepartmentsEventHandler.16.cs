/*
 * When a form of type "942" closes, its UID is looked up in
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings, and the form bound to it is closed too.
 * Any failure along the way is swallowed.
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
            try
            {
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    // The dictionary value is the UID of the paired form, which is fetched from
                    // the application's open forms.
                    Form form = ConnectionHolder.Application.Forms.Item((EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]));
                    if (form != null)
                    {
                        // If finding or closing the paired form throws, the empty catch ignores
                        // it, so the first form's close is not disturbed.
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
            try
            {
                // Events from any other form type give false.
                return itemEvent.FormTypeEx == "942";
            }
            catch
            {
                throw;
            }
        }
    }
}
