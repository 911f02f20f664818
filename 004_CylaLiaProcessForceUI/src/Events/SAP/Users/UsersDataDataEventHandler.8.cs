/*
 * Reacts to data events on form type 20700. After a record is added or updated, it refreshes the
 * production menu. Around a delete, it reads the user's licences in the before step and unassigns
 * and saves them in the after step. Both steps share state through static fields, so they must run
 * in that order for the same user.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    using CylaLia.Core.Licencing;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PostSharp.Patterns;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are ignored.
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public UsersDataDataEventHandler()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Cleared first so that a failed lookup leaves nothing for the after-delete step
                // to act on.
                userLicenses = null;

                // Reads row 0 of the OUSR data source and trims trailing padding.
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;

                // If no company licence id is set yet, loading user licences is tried once before
                // the id is read again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid)) PermissionsManager.LoadUserLicences();
                var companyId = LicenceManager.CompanyAssignedLicenceUid;
                // With no company id, userLicenses stays null and the after-delete step does
                // nothing.
                if (!string.IsNullOrEmpty(companyId))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, companyId);
                }
            }
            catch (Exception)
            { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    // For example, with three licences of which one is assigned, all three are set
                    // to false and cached under the stored user code.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        userLicenses.ForEach(e => e.Assigned = false);
                        try
                        {
                            // Caching or saving failures are swallowed here, so they do not
                            // interrupt the delete.
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Set during the before-delete step and read during the after-delete step.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<CylaLia.License.Client.Models.UserLicenseAssignment> userLicenses = null;

        static UsersDataDataEventHandler()
        {
            _UpdateUserCode = "";
            userLicenses = null;
        }
    }
}
