/*
 * Handles data events for form type "20700". After an add or update it refreshes the production
 * menu; around a delete it clears the deleted user's licence assignments. The before-delete
 * handler stores the user code and that user's licences in static fields, and the after-delete
 * handler reads them, so the two must run as a pair in that order.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UDO.Forms;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Extensions;
    using CylaLia.ProcessForce.Helpers;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Utility;
    using CylaLia.Core.Licencing;
    using CylaLia.License.Data;

    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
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

        static string _UpdateUserCode = "";
        private static List<UserLicenseAssignment> userLicenses = null;

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset first so that if the lookup fails or finds no licence UID, the
                // after-delete handler sees null and does nothing instead of reusing an earlier
                // user's list.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;

                // Loading user licences may set the company licence UID. If it is still empty
                // afterwards, no licences are fetched.
                if (String.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                string LicUid = LicenceManager.CompanyAssignedLicenceUid;
                if(!String.IsNullOrEmpty(LicUid))
                {
                userLicenses = LicenceManager.GetUserLicences(userCode, LicUid);
                }
            }
            catch (Exception)
            {
            }

            return;
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // The save only runs when some licence is assigned. For example, with three
                // licences and one assigned, all three are set to false and the whole list is
                // cached under the stored user code.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => { e.Assigned = false; });
                    try
                    {
                    // The assignment is cached before it is saved.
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
