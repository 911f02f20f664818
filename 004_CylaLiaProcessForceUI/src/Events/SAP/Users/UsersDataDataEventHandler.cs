/*
 * Refreshes the production menu after a record is added or updated on form type "20700", and
 * clears the licence assignments of a user when that user is deleted. Before deletion it reads the
 * user code and that user's licences into static fields. The after-delete step then reads those
 * fields, so the two must run as a pair.
 */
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
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are filtered out here.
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

        /// <summary>
        /// These static fields are shared by all instances and carry state from the before-delete
        /// step to the after-delete step.
        /// </summary>
        private static string _UpdateUserCode = "";
        private static List<UserLicenseAssignment> userLicenses = null;

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset first, so that if any step below fails the list stays null and the
                // after-delete step does nothing.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // When no company licence uid is set yet, user licences are loaded before the uid
                // is read again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    PermissionsManager.LoadUserLicences();
                var companyUid = LicenceManager.CompanyAssignedLicenceUid;

                if (!string.IsNullOrEmpty(companyUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, companyUid);
                }
            }
            catch (Exception)
            {
                //ignore....
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Acts only if at least one licence is assigned; for example, with three licences
                // and one assigned, all three are set to unassigned.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);

                    try
                    {
                        // Caches the cleared list under the code captured before deletion, then
                        // saves it.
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
