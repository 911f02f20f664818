/*
 * When a form of type "942" closes, this handler also closes the form that EmployeeMasterDataForm
 * recorded as bound to it. The binding dictionary is keyed by the closed form's UID, and each
 * value is the UID of the form to close.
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
                try
                {
                    // Forms with no binding skip the lookup. Any error from finding or closing the
                    // bound form is swallowed, so base.OnFormCloseAfter still runs.
                    if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                    {
                        Form form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                        if (form != null)
                            form.Close();
                    }
                }
                catch
                {
                }
            }
            finally
            {
            }

            base.OnFormCloseAfter(FormUID, ref itemEvent);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only a FormTypeEx of exactly "942" is accepted.
                return itemEvent.FormTypeEx == @"942";
            }
            finally
            {
            }
        }
    }
}
