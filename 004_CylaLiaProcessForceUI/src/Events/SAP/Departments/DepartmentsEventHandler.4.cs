/*
 * Closes a linked form when a form of type 942 closes.
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings maps the closing form's UID to the UID of
 * the form to close.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    internal class DepartmentsEventHandler : ApplicationItemEvent
    {
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or from Close is swallowed, so it never reaches the
            // caller.
            try
            {
                // A closing form whose UID has no entry in the bindings is left alone.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    Form form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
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
            // Returns true only for form type 942.
            bool isTable = itemEvent.FormTypeEx == "942";
            return isTable;
        }
    }
}
