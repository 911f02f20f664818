/*
 * Reacts to data events on form type 20700. After a user record is added or updated, it refreshes
 * the production menu; around a delete, it releases that user's licence assignments. The
 * delete-before step stores the user code and that user's licences in static fields, and the
 * delete-after step reads them, so the two must run in that order for the same record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type is 20700 are passed on to the handlers below.
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public UsersDataDataEventHandler() { }

        #region CylaLia.Core.UI.Events.ApplicationDataEvent Members
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }
        static string _UpdateUserCode = "";

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clearing first means that a failed or skipped lookup leaves null, so the
                // delete-after step does nothing.
                userLicenses = null;
                string userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    // Tries to fill the company licence uid; if it is still empty, no licences are
                    // fetched.
                    PermissionsManager.LoadUserLicences();
                }
                string companyUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(companyUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, companyUid);
                }
            }
            catch (Exception) { }
        }


        static List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Only when at least one entry is assigned, every entry is marked unassigned, then
                // cached under the stored user code and saved; any error is ignored.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => { e.Assigned = false; });
                    try
                    {
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                        LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception) { }
                }
            }
        }
        #endregion
    }
}
