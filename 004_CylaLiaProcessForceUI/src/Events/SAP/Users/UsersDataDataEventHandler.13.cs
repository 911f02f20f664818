/*
 * Frees a deleted user's licences and refreshes the production menu after the user form with type
 * "20700" adds or updates a record. Before a delete, the handler reads the user code and that
 * user's licence assignments into static fields. After the delete, it clears and saves those
 * assignments. The delete-after step depends on the delete-before step having run first.
 */
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.License.Client.Models;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only for form type "20700", the same value given to the
            // attribute.
            return businessObjectInfo.FormTypeEx == "20700";
        }
        public UsersDataDataEventHandler()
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
        /// Both static fields carry state from OnFormDataDeleteBefore to OnFormDataDeleteAfter, and
        /// all instances share them.
        /// </summary>
        static private string _UpdateUserCode = "";
        static private System.Collections.Generic.List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This is cleared first, so a failed lookup or a missing company licence leaves it
                // null and the after-delete step does nothing.
                userLicenses = null;
                var item = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR");
                var userCode = item.GetValue("USER_CODE", 0);
                userCode = userCode.TrimEnd();

                _UpdateUserCode = userCode;
                // When no company licence uid is known yet, the user licences are loaded, and the
                // uid is read again afterwards.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    PermissionsManager.LoadUserLicences();

                var companyAssigedLicenseUID = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(companyAssigedLicenseUID))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, companyAssigedLicenseUID);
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
                    // If any licence is assigned, every licence is set to unassigned. For example,
                    // with three licences and one assigned, all three are saved as false.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        userLicenses.ForEach(e =>
                        {
                            e.Assigned = false;
                        });
                        try
                        {
                            // The assignments are cached for the user before the save persists
                            // them.
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
