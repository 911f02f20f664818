/*
 * Reacts to data events on the SAP form of type 20700, which holds the OUSR user record. After a
 * user is added or updated it resets the production menu. Deleting a user runs in two steps that
 * share two static fields: the before-delete step records the user code and that user's licence
 * assignments, and the after-delete step clears those assignments and saves them.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Security.Licence;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Windows.Forms;
using System.Linq;
using CylaLia.Core.Licencing;
using CylaLia.License.Client.Models.Response;
using CylaLia.License.Client.Models;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The attribute registers form type 20700, and this check also limits handling to
            // events from that form.
            return businessObjectInfo.FormTypeEx == "20700";
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception e)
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
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Filled in before a delete and read after it, so the two delete events must come in that
        /// order for the same user.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Cleared first so an earlier delete's list is not reused if this lookup fails.
                userLicenses = null;
                var userCode = _UpdateUserCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                // Loads user licences when no company licence ID is known yet; if it is still
                // empty, the list stays null.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                var companyLicId = LicenceManager.CompanyAssignedLicenceUid;

                if(!string.IsNullOrEmpty(companyLicId))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode,companyLicId);
                }
            }
            catch (Exception e)
            {


            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {

               
                // Acts only if at least one licence is assigned.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    // Every entry is unassigned, not just the assigned ones; for example, three
                    // entries with one assigned all end up false.
                    userLicenses.ForEach(e => e.Assigned = false);
                    try
                    {
                        // The assignment is cached before it is saved.
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode,  userLicenses);
                        LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception e)
                    {

                    }
                    
                }
                }
            }
            catch (Exception e)
            {


            }
        }
    }

}
