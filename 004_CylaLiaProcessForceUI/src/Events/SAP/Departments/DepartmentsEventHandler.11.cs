/*
 * When a form of type "942" closes, this handler looks up the closed form's UID in
 * EmployeeMasterDataForm.EmployeeDepartmentsFormBindings and closes the form bound to it, so the
 * two close together.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using System;
using ItemEvent = CylaLia.Core.UI.Events.PItemEvent;

namespace CylaLia.ProcessForce.UI.Events.SAP.Departments
{
    [EnableEvent("942")]
    internal class DepartmentsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public DepartmentsEventHandler()
        {
        }

        public override void OnFormCloseAfter(string FormUID, ref ItemEvent itemEvent)
        {
            // Any exception from the lookup, Forms.Item or Close is caught and ignored, so a
            // failed close of the bound form is silent.
            try
            {
                // Forms with no entry in the bindings are left alone; an entry maps the closed
                // form's UID to the UID of the form to close.
                if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID))
                {
                    SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Item(EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID]);
                    if (form != null)
                        form.Close();
                }
            }
            catch (Exception) { }
        }

        public override bool HandleEvent(ref ItemEvent itemEvent)
        {
            // Returns true just when the event's extended form type is "942".
            return itemEvent.FormTypeEx == "942";
        }
    }
}
