/*
 * Closes a linked form when a form of type "942" is closed. EmployeeMasterDataForm keeps a map
 * from such form UIDs to the UID of another form, and after the close event the mapped form is
 * found and closed. HandleEvent restricts the handler to type "942".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    internal class DepartmentsEventHandler : ApplicationItemEvent
    {
        [Trace(IgnoreReturnValue = true, Exclude = true, Tags = "DORBEFEN")]
        public DepartmentsEventHandler()
        {
        }

        [Trace(IgnoreReturnValue = true, Exclude = true, Tags = "DORBEFEN")]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or the close is swallowed, so this handler never fails
            // the close event.
            try
            {
                // Only forms registered in the map lead to a close; other type "942" forms are
                // left alone, and the map entry is not removed here.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    Form f = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (f != null) { f.Close(); }
                }
            }
            catch
            {
            }
        }

        [Trace(IgnoreReturnValue = true, Exclude = true, Tags = "DORBEFEN")]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "942";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
