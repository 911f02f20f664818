/*
 * Handles data events for form type "20700". After an add or update it refreshes the production
 * menu, and around a delete it releases the deleted user's licence assignments. Before the delete
 * it reads the user code from the OUSR data source and fetches that user's licences for the
 * company's assigned licence, keeping both in static fields. After the delete it marks those
 * licences unassigned, then caches and saves them. The Before step must therefore run first.
 * Exceptions in either step are caught and ignored, so the delete goes ahead regardless.
 */
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        private static string _UpdateUserCode = String.Empty;
        private static List<UserLicenseAssignment> userLicenses = null;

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
                // Cleared first so that a failed lookup leaves null, and the After step does
                // nothing instead of reusing licences from an earlier delete.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;

                // When no company licence UID is known yet, user licences are loaded before the
                // UID is read again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                var licenceUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenceUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, licenceUid);
                }
            }
            catch (Exception)
            { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // A write happens only if at least one licence is assigned. If none are, nothing
                // is cached or saved.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);
                    try
                    {
                        // The list is cached under the user code captured before the delete, and
                        // only then saved.
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);

                        LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
