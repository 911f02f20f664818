/*
 * Keeps the user form's menu and licence assignments in step with its data events. Adding or
 * updating a record refreshes the production menu. Deleting runs in two steps that share static
 * fields: before the delete, the user code and that user's licence assignments are captured; after
 * it, any assigned licences are marked unassigned and saved. The after step relies on the before
 * step having run first for the same record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.License.Client.Models;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Static, so the captured code and licences carry over from the delete-before call to the
        /// delete-after call.
        /// </summary>
        private static string _UpdateUserCode = "";
        private static List<UserLicenseAssignment> userLicenses = null;

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Any other form type is ignored by this handler.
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
                // Cleared first so that a failure below leaves nothing for the after step to
                // release.
                userLicenses = null;
                // TrimEnd removes trailing whitespace so the code matches in licence lookups.
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // Licences are loaded only when no company licence id is known yet, and the id is
                // read again afterwards.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                var licenseId = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenseId))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, licenseId);
                }

            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Saving happens only if at least one entry is assigned; with three entries and
                // one assigned, all three are set false and saved.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);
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
