/*
 * Keeps production menus and licence assignments in step with changes made on form type 20700,
 * which reads user data from the OUSR data source. After a record is added or updated, the
 * production menu is reset. Before a delete, the user's code and licence list are kept in static
 * fields. After the delete, those fields are used to unassign the user's licences. Because of this
 * shared state, the before-delete handler must run before the after-delete handler for the same
 * record.
 */
using CylaLia.Core.Application.ApplicationSecurity;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Events;
using CylaLia.License.Data;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Events;
using SAPbouiCOM;
using System;
using FormBusinessObject = SAPbouiCOM.FormBusinessObject;
using SboBusinessObject = SAPbobsCOM.UserTable;
using CylaLia.Core.UI.Events.BusinessObjects;
using CylaLia.ProcessForce.Core.Menus.SystemMenus;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [CylaLia.Core.UI.Attributes.EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clearing the list first means that if the lookup below fails or finds no licence
                // id, the after-delete step does nothing instead of reusing a list from an earlier
                // delete.
                userLicenses = null;
                string userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;

                // Loading user licences is expected to fill in the company licence id. If it is
                // still empty afterwards, no licences are fetched.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    CylaLia.Core.Licencing.PermissionsManager.LoadUserLicences();
                string licGuid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licGuid))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, licGuid);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// These static fields pass state from before-delete to after-delete, so only one pending
        /// delete can be tracked at a time.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                //Check if this user was assigned
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    // Every entry is marked unassigned, not only those that were assigned.
                    userLicenses.ForEach(e => e.Assigned = false);
                    // Errors are swallowed, so a failed save never interrupts the delete, which
                    // has already finished.
                    try
                    {
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                        LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
