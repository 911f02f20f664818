/*
 * When a form of type "942" closes, this handler looks up its UID in
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings and closes the other form bound to it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")] // Enable it only for Designated form
    internal class DepartmentsEventHandler : ApplicationItemEvent
    {
        #region Constructors

        public DepartmentsEventHandler() { }

        #endregion Constructors

        #region EventHandlers

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Any exception from the lookup or from Close is discarded, so the close event always
            // returns normally.
            try
            {
                // Only registered forms are handled; any other "942" form closes with no side
                // effect.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    Form form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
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

        #endregion EventHandlers
    }
}
