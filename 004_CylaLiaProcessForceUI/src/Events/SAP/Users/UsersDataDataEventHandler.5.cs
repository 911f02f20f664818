/*
 * Handles data events for form type "20700". After an add or update it rebuilds the production
 * menu. On delete, the before-handler reads the record's USER_CODE and loads that user's licence
 * assignments for the company licence into static fields. The after-handler then clears every
 * assignment and saves it. The delete-before handler must run before delete-after, because the two
 * share state only through those static fields.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.License.Client.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.CommonFunctions;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are ignored by this handler.
            return businessObjectInfo.FormTypeEx == "20700";
        }

        /// <summary>
        /// Written in OnFormDataDeleteBefore and read in OnFormDataDeleteAfter as the user whose
        /// licences get cleared.
        /// </summary>
        static string _UpdateUserCode = "";
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        static List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset first so a failed lookup leaves it null, and OnFormDataDeleteAfter then
                // does nothing.
                userLicenses = null;

                string usrCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = usrCode;
                // Loads licences when no company licence uid is set yet, so the uid can be filled
                // before it is read.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                string assignedLicenceUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(assignedLicenceUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(usrCode, assignedLicenceUid);
                }
            }
            catch (Exception) { }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Runs only if at least one entry is assigned. With two entries and one assigned,
                // both are set to false, then cached and saved.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => { e.Assigned = false; });

                    try
                    {
                        // The assignments are cached for the user before the save call.
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                        LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
