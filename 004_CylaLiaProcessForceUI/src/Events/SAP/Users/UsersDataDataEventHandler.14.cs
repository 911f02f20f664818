/*
 * Releases a deleted user's licence assignments and refreshes the production menu after a user
 * record is added or updated. Delete-before reads the user code and that user's licence list into
 * static fields, and delete-after reads them back. The two delete steps therefore must run in that
 * order for the same record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Static fields carry state from delete-before to delete-after, so they are shared by
        /// every instance.
        /// </summary>
        private static string _UpdateUserCode = "";
        private static List<UserLicenseAssignment> userLicenses = null;

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type "20700" reach the overrides below.
            return (businessObjectInfo.FormTypeEx == "20700");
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
                // Cleared first so that a lookup that throws leaves no earlier user's licences for
                // delete-after to release.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR")
                    .GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // Loading licences may set the company licence uid, which is why the uid is read
                // again below.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }

                var cmp = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(cmp))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, cmp);
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Null when delete-before found no company licence uid or failed, so there is
                // nothing to release.
                if (userLicenses != null)
                {
                    // Writes only if something is assigned. For example, with three licences and
                    // one assigned, all three are set to unassigned and cached.
                    var assigned = userLicenses.Where(w => w.Assigned).Count();
                    if (assigned > 0)
                    {
                        userLicenses.ForEach(e => { e.Assigned = false; });
                        try
                        {
                            // The assignment is cached first, then the save call persists the
                            // assignments.
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
