/*
 * Handles data events for SAP form type "20700". After an add or update, it resets the production
 * menu. Before a delete, it keeps the user's code and that user's licence assignments for the
 * company licence in static fields. After the delete, it reads those fields to unassign the
 * licences. The before-delete handler must run first, and every exception is silently swallowed.
 */
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {

        /// <summary>
        /// Holds the deleted user's code between the before-delete and after-delete events.
        /// </summary>
        static string _UpdateUserCode = "";
        /// <summary>
        /// Null means there is nothing to release after a delete.
        /// </summary>
        static List<UserLicenseAssignment> userLicenses = null;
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
                // Cleared first, so a failure below leaves it null and the after-delete step does
                // nothing.
                userLicenses = null;
                // Reads row 0 of the OUSR data source, with trailing spaces trimmed.
                var userCode= businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode; //hold remved UserCode until OnFormDataDeleteAfter to be able to remove lincece of deleted user
                // Loads licences only when no company licence UID is set yet, then reads the UID
                // again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }

                string ActiveCompanyLicenceUID = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(ActiveCompanyLicenceUID))
                {
                    userLicenses = LicenceManager.GetUserLicences(
                         userCode,
                         ActiveCompanyLicenceUID);
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    // For example, if one of three entries is assigned, all three are set
                    // unassigned; if none is assigned, nothing is cached or saved.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        userLicenses.ForEach(e => e.Assigned = false);
                        try
                        {
                            // The cache is filled under the code captured before the delete,
                            // before the save is called.
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch (System.Exception ex)
                        {

                        }
                    }

                }
            }
            catch (System.Exception ex)
            {
            }
        }
    }
}
