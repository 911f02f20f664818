/*
 * Keeps licence assignments and the production menu in step with the SAP users form "20700". Add
 * and update rebuild the production menu. Delete works in two phases that share static fields:
 * before deletion the user code and that user's licence list are captured, and after deletion
 * every captured licence is marked unassigned and saved. Failures in either phase are swallowed,
 * so a delete never stops on licence errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Licencing;
using CylaLia.License.Data;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public UsersDataDataEventHandler() { }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }
        /// <summary>
        /// Shared by the delete before and after handlers; being static, they hold only the most
        /// recent delete.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<UserLicenseAssignment> userLicenses = null;

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reset first so a failed lookup leaves null and the after-step skips any licence
                // change.
                userLicenses = null;
                var userCode = businessObjectInfo.CurrentForm.DataSources
                    .DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;

                // Licences are loaded only when no company licence UID is known yet; if it is
                // still empty afterwards, no user licences are fetched.
                if (String.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    PermissionsManager.LoadUserLicences();

                var companyUID = LicenceManager.CompanyAssignedLicenceUid;

                if (String.IsNullOrEmpty(companyUID) == false)
                    userLicenses = LicenceManager.GetUserLicences(userCode, companyUID);
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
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
