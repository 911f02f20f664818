/*
 * When a form of type "942" closes, looks up its UID in the EmployeeDepartmentsFormBindings
 * dictionary on EmployeeMasterDataForm. If it finds a bound form UID, it closes that form too, so
 * the two close together.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.SAP.EmployeeMasterData;
using System;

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
                    // The key check makes closing an unbound form a no-op and keeps the indexer
                    // from throwing on a missing key.
                    if (EmployeeMasterDataForm.EmployeeDepartmentsFormBindings.ContainsKey(FormUID)){
                        var bindedFormUID = EmployeeMasterDataForm.EmployeeDepartmentsFormBindings[FormUID];
                        var bindedForm = ConnectionHolder.Application.Forms.Item(bindedFormUID);
                        if (bindedForm != null)
                        {
                            bindedForm.Close();
                        }
                    }               
            }catch(Exception)
            {}
            finally
            { 
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type "942" are handled.
                return itemEvent.FormTypeEx == "942";
            }
            finally
            {
            }
        }
    }
}
