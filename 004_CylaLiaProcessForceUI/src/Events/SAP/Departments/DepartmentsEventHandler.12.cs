/*
 * Closes a linked form when a form of type "942" closes. EmployeeMasterDataForm keeps a map from
 * the UID of such a form to the UID of a bound form, and that bound form is closed after its
 * partner.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;

// ReSharper disable InconsistentNaming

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
                // Forms with no entry in the map are left alone.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    var f = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm
                        .EmployeeDepartmentsFormBindings[FormUID]);
                    // The empty catch below discards any lookup or close error.
                    f?.Close();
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
