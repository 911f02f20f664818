/*
 * Handles data events for form type "20700". After a record is added or updated, it resets the
 * production menu. Around a delete, it first reads the deleted user's licence assignments, then
 * clears and saves any that were assigned. The two delete handlers share the static user code and
 * licence list, so the Before handler must run before the After handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.License.Client.Models;
using CylaLia.Core.Licencing;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        #region Privates

        private static string _UpdateUserCode;
        private static List<UserLicenseAssignment> userLicenses;

        static UsersDataDataEventHandler()
        {
            _UpdateUserCode = "";
            userLicenses = null;
        }

        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type matches the attribute value are handled.
            return businessObjectInfo.FormTypeEx == "20700";
        }

        #region Overrides

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Helpers.SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Helpers.SapMenuInitializer.SetProductionMenu();

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cleared first so that a failed lookup leaves nothing for the after-delete handler to
            // release.
            userLicenses = null;
            try
            {
                string userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // Loads licences once if no company licence identifier is set yet; the next line
                // reads the value that load produced.
                if (String.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    PermissionsManager.LoadUserLicences();
                string userUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!String.IsNullOrEmpty(userUid))
                    userLicenses = LicenceManager.GetUserLicences(userCode, userUid);
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Skips saving when none of the user's licences were assigned.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);
                    try
                    {
                        // Stores the now fully unassigned list under the captured user code before
                        // persisting it.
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
