/*
 * Handles data events from the form of type "20700", which edits OUSR user records. After a record
 * is added or updated, it refreshes the production menu. Deleting a user takes two steps that
 * share the static fields: before the delete, it reads the user's code and their assignments under
 * the company-assigned licence; after the delete, it marks those assignments unassigned and saves
 * them. Any exception in the delete steps is caught and ignored.
 */
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Base;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.Core.UI.Events.EventArgs.ItemEvents.TableRow;
using CylaLia.Core.UI.ExtendedItems;
using CylaLia.Core.UI.ExtendedItems.ActiveX;
using CylaLia.Core.UI.ExtendedItems.Base;
using CylaLia.Core.UI.Messages;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{

    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Trimmed USER_CODE of the user being deleted, set before the delete and read after it.
        /// </summary>
        static string _UpdateUserCode = "";
        /// <summary>
        /// Stays null when no licence UID is known or the lookup fails, so the after-delete step
        /// skips the release.
        /// </summary>
        static List<License.Client.Models.UserLicenseAssignment> userLicenses = null;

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
                // Cleared first so a failed lookup cannot leave a previous user's list to be
                // released.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // When no company licence UID is loaded yet, licences are loaded and the UID is
                // read again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    Core.Licencing.PermissionsManager.LoadUserLicences();
                }
                var licenceUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenceUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, licenceUid);
                }
            }
            catch (Exception ex) { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    //if user has active licences
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        // All entries are set to unassigned, cached under the stored user code,
                        // then saved.
                        userLicenses.ForEach(e => e.Assigned = false);
                        try
                        {
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch (Exception ex) { }
                    }
                }
            }
            catch (Exception ex) { }
        }
    }
}
