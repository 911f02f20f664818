/*
 * When a departments form closes, this also closes the form that
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings pairs with it, looked up by the closing
 * form's UID. HandleEvent limits the handler to the departments form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent(Core.SAPFormTypes.Departments)]
    internal class
        DepartmentsEventHandler : ApplicationItemEvent
    {
        public DepartmentsEventHandler()
        {
        }


        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is swallowed, so the close event never
            // fails from here.
            try
            {
                // Only UIDs registered in the bindings map have a paired form to close.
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
            return (itemEvent.FormTypeEx == (Core.SAPFormTypes.Departments));
        }
    }
}
