/*
 * When a form of type "942" closes, this handler looks up its UID in
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings and closes the form bound to it, so the
 * paired form does not stay open alone. HandleEvent returns true only for form type "942".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    class DepartmentsEventHandler : ApplicationItemEvent
    {
        #region Constructor
        public DepartmentsEventHandler() : base()
        {
        }
        #endregion
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Any failure in looking up or closing the bound form is silently ignored, for
                // example if that form is already gone.
                try
                {
                    // The key is the closing form's UID and the value is the UID of the form to
                    // close. The entry stays in the map after the close.
                    if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                    {
                        var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                        if (form != null)
                        {
                            form.Close();
                        }
                    }
                }
                catch { }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                var result = itemEvent.FormTypeEx == "942";
                return result;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
