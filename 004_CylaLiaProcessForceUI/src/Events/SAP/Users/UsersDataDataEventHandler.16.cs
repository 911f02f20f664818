/*
 * Handles data events for form type "20700", which holds the user data read from the OUSR source.
 * After an add or update it rebuilds the production menu. Deleting a user takes two steps in
 * order: before the delete it records the user code and that user's licence assignments in static
 * fields, and after the delete it frees those licences. Errors in both delete steps are swallowed.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License.Data;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public UsersDataDataEventHandler()
        {
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        /// <summary>
        /// These static fields are shared by every instance and carry state from the before-delete
        /// step to the after-delete step.
        /// </summary>
        static string _UpdateUserCode = "";

        static List<UserLicenseAssignment> userLicenses = null;

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset first, so if a lookup fails the after-delete step finds null and does
                // nothing.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // Licences are loaded only while the company licence uid is empty, and the uid is
                // then read again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    PermissionsManager.LoadUserLicences();
                var compyAssUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(compyAssUid))
                    userLicenses = LicenceManager.GetUserLicences(userCode, compyAssUid);
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // For example, if one of three licences is assigned, all three are set false and
                // saved; if none is assigned, nothing is saved.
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
