/*
 * Reacts to data events on form type "20700". After an add or update it refreshes the production
 * menu. Around a delete it releases the deleted user's license assignments. The delete-before
 * handler captures the user code and that user's license list into static fields, and the
 * delete-after handler clears and saves them, so the two must run in that order.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Menus.Attributes;
using CylaLia.Licence.Domain.Manager;
using CylaLia.ProcessForce.Core.Database;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type "20700" are handled; any other returns false.
            if (businessObjectInfo.FormTypeEx == "20700")
            {
                return true;
            }
            return false;
        }
        public UsersDataDataEventHandler() : base()
        {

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
        /// These static fields carry state from the delete-before handler to the delete-after
        /// handler.
        /// </summary>
        protected static string _UpdateUserCode = "";
        protected static List<CylaLia.License.Data.UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Resetting first means a failed or skipped lookup leaves null, so the after
                // handler does nothing.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // An empty company license id triggers a load of user licences, then the id is
                // read again.
                if (string.IsNullOrEmpty(CylaLia.Core.Licencing.LicenceManager.CompanyAssignedLicenceUid))
                    CylaLia.Core.Licencing.PermissionsManager.LoadUserLicences();
                var companyUid = CylaLia.Core.Licencing.LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(companyUid))
                    userLicenses = CylaLia.Core.Licencing.LicenceManager.GetUserLicences(userCode, companyUid);
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Saving happens only when at least one license is still assigned.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);
                    try
                    {
                        // Uses the code captured before the delete.
                        CylaLia.Core.Licencing.LicenceManager.CacheUserLicenceAssigment(UsersDataDataEventHandler._UpdateUserCode, userLicenses);
                        CylaLia.Core.Licencing.LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
        }
    }
}
