/*
 * When a form of type 942 closes, this handler also closes the form bound to it in
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Models;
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
                // Only closed forms recorded as binding keys have a partner, so other 942 forms
                // close with no further action.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    // The stored value is the bound form's UID, which is looked up among the
                    // application's forms.
                    var form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (form != null)
                        form.Close();
                }
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "942");
        }
    }
}
