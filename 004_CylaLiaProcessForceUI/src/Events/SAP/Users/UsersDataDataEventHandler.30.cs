/*
 * On the users form of type 20700, refreshes the production menu after a user is added or updated,
 * and clears that user's licence assignments on delete. The before-delete step captures the user
 * code and licences into static fields, and the after-delete step consumes them. The two must
 * therefore run in that order for the same deletion.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using CylaLia.Core.Licencing;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.License.Data;

    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// These hold the before-delete snapshot until the after-delete event; being static, they
        /// are shared by every instance.
        /// </summary>
        private static string _UpdateUserCode = "";
        private static List<UserLicenseAssignment> userLicenses = null;

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset first, so any failure below leaves null and the after step does nothing.
                userLicenses = null;

                string userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;

                // Licences are loaded only when no company licence UID is known yet; if it stays
                // empty, no licences are fetched.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    PermissionsManager.LoadUserLicences();

                string CompanyUID = LicenceManager.CompanyAssignedLicenceUid;

                if (!string.IsNullOrEmpty(CompanyUID))
                    userLicenses = LicenceManager.GetUserLicences(userCode, CompanyUID);
            }
            catch { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Only when at least one licence is assigned are all of them marked unassigned,
                // cached for the user and saved. Save failures are ignored.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {

                    userLicenses.ForEach(e => { e.Assigned = false; });
                    try
                    {
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                        LicenceManager.SaveLicenceAssigment();
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
