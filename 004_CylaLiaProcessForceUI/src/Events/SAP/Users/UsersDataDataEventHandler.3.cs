/*
 * Handles data events for form type "20700". After an add or update it resets the production menu.
 * On delete, the before-step reads the user's code and licence assignments into static fields, and
 * the after-step clears those assignments and saves them, so the two steps must run in that order.
 * Errors from the licence calls are caught and ignored.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are not handled.
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public UsersDataDataEventHandler() : base() { }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }


        /// <summary>
        /// Shared with the delete-after step, which uses it as the user whose licences are
        /// released.
        /// </summary>
        static string _UpdateUserCode = "";
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Cleared first, so if the lookup fails or finds no company licence the after-step
                // does nothing rather than reusing a list from an earlier delete.
                userLicenses = null;
                _UpdateUserCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                
                // If no company licence is loaded yet, licences are loaded and the UID is read
                // again.
                if (string.IsNullOrEmpty(global::CylaLia.Core.Licencing.LicenceManager.CompanyAssignedLicenceUid))
                    CylaLia.Core.Licencing.PermissionsManager.LoadUserLicences();
                string licenceUid = global::CylaLia.Core.Licencing.LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenceUid))
                    userLicenses = LicenceManager.GetUserLicences(_UpdateUserCode, licenceUid);
            }
            catch (Exception)
            {
            }
            
        }
        static List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);
                    try
                    {
                        // Cached for this user first, then saved.
                        global::CylaLia.Core.Licencing.LicenceManager.CacheUserLicenceAssigment(UsersDataDataEventHandler._UpdateUserCode, userLicenses);
                        global::CylaLia.Core.Licencing.LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception)
                    {

                    }
                }

        }

    }
}
