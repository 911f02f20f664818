/*
 * Closing a form of type "942" also closes the form bound to it.
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings maps the closing form's UID to the other
 * form's UID.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [LogTrace(ReadOnly = false , IsActive = false)]
    [EnableEvent("942")]
    internal class DepartmentsEventHandler : ApplicationItemEvent

    {
        public DepartmentsEventHandler() : base()
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is discarded, so this handler returns
            // normally.
            try
            {
                // If this UID has no binding, no other form is touched.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    var form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (form != null)
                    {
                        form.Close();
                    }
                }
            }
            catch { }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for events from forms of type "942".
            return itemEvent.FormTypeEx == "942" ;
        }
    }
}
