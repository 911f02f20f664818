/*
 * Reacts to data events on forms of type "20700". After an add or update it resets the production
 * menu, and around a delete it clears the deleted user's licence assignments. The two delete
 * handlers share static fields: the before handler stores the user code and that user's licences,
 * and the after handler reads them, so they must run in that order for the same delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Only events whose form type is "20700" reach the handlers below.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Helpers.SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Helpers.SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so values set in OnFormDataDeleteBefore are still there when
        /// OnFormDataDeleteAfter runs.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<CylaLia.License.Client.Models.UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Cleared first, so a failed lookup leaves null and the after handler skips its
                // work instead of reusing an earlier user's list.
                userLicenses = null;
                string userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;

                // If the company licence UID is still empty after loading, no licences are fetched
                // and the list stays null.
                if (string.IsNullOrEmpty(Core.Licencing.LicenceManager.CompanyAssignedLicenceUid))
                {
                    Core.Licencing.PermissionsManager.LoadUserLicences();
                }
                string CompanyUID = Core.Licencing.LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(CompanyUID))
                {
                    userLicenses = Core.Licencing.LicenceManager.GetUserLicences(userCode, CompanyUID);
                }
            }
            catch (Exception)
            {

            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    // For example, with three licences and one assigned, all three are set
                    // unassigned, cached under the user code, then saved.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        userLicenses.ForEach(e => e.Assigned = false);
                        // Errors from caching or saving are caught here, so they do not stop the
                        // delete from finishing.
                        try
                        {
                            Core.Licencing.LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            Core.Licencing.LicenceManager.SaveLicenceAssigment();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
