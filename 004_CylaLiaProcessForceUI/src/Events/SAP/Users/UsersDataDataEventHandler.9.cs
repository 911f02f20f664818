/*
 * Keeps licence assignments and the production menu in step with changes made on form type
 * "20700". Adding or updating a record rebuilds the production menu. Deleting runs in two phases
 * that share static fields. Before the delete, the handler stores the user code and that user's
 * licence assignments. After the delete, it clears those assignments and saves them. Because the
 * fields are static, every instance shares them, so each delete-after call relies on the
 * delete-before call that came just before it.
 */
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Set in the delete-before phase and read in the delete-after phase, which names the user
        /// whose cached assignments are written.
        /// </summary>
        private static string _UpdateUserCode;
        private static List<UserLicenseAssignment> userLicenses;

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
                // Clearing this first means that if any step below throws, the error is swallowed
                // and the delete-after phase does nothing.
                userLicenses = null;
                var updateUserCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = updateUserCode;
                // If no company licence identifier is loaded yet, this tries to load user
                // licences, then checks the identifier again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }

                var companyAssigneLicenceUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(companyAssigneLicenceUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(updateUserCode, companyAssigneLicenceUid);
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
                // Only writes back when at least one licence was assigned, so users without
                // licences cause no save.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    // Unassigns every licence, caches the list under the stored user code, then
                    // persists it; failures are ignored.
                    userLicenses.ForEach(e => { e.Assigned = false; });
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

        static UsersDataDataEventHandler()
        {
            _UpdateUserCode = "";
            userLicenses = null;
        }
    }
}
