/*
 * Handles data events for form type "20700": after a record is added or updated it refreshes the
 * production menu, and around a delete it releases the user's licence assignments.
 * OnFormDataDeleteBefore captures the user code and that user's licence list into static fields,
 * and OnFormDataDeleteAfter reads them back, so the two must run in that order for the same
 * record.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Users;
using CylaLia.License.Client.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.UI.Events.SAP.Users;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Accepts the event only when the form's FormTypeEx is "20700".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool HandleEvent = false;

            HandleEvent = businessObjectInfo.FormTypeEx == "20700";
            return HandleEvent;
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Events.Helpers.SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Events.Helpers.SapMenuInitializer.SetProductionMenu();
        }

        /// <summary>
        /// These static fields are shared by every instance and carry state from the before-delete
        /// step to the after-delete step.
        /// </summary>
        static private string _UpdateUserCode = "";
        static private List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset first, so a failed lookup leaves null and the after-delete step does
                // nothing.
                userLicenses = null;
                object key = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = (string)key;

                // When no company licence UID is known yet, loading the user licences is expected
                // to fill it, so the value is read again below.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                string licenceUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenceUid))
                {
                    userLicenses = LicenceManager.GetUserLicences((string)key, licenceUid);
                }
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Runs only if at least one licence is assigned; every flag is then cleared,
                // cached under the captured user code, and saved, with failures ignored.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);
                    try
                    {
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                        LicenceManager.SaveLicenceAssigment();
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
