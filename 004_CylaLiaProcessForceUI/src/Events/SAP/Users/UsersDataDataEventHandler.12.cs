/*
 * Keeps licence assignments and the production menu in step with changes on the form of type
 * "20700". After a record is added or updated, the production menu is rebuilt. Deleting is split
 * over two events that share static state. Before the delete, the user code and that user's
 * licence assignments under the company licence are captured. After the delete, any assigned
 * licences are released and saved.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Licencing;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.License.Client.Models;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type is "20700" are handled.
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
        /// Both fields carry data from OnFormDataDeleteBefore to OnFormDataDeleteAfter, so the
        /// before event must run first.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<UserLicenseAssignment> userLicenses = null;

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Cleared first so that a failed lookup leaves null, and the after event then skips
            // rather than reusing an earlier user's list.
            userLicenses = null;
            try
            {
                var userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // An empty company licence UID triggers a load. If the UID is still empty
                // afterwards, no assignments are fetched.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                var companyLicense = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(companyLicense))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, companyLicense);
                }
            }
            catch
            {
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    // Acts only if at least one licence is assigned. For example, with three
                    // licences of which one is assigned, all three are set to false and the whole
                    // list is cached and saved.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        userLicenses.ForEach(e => { e.Assigned = false; });
                        try
                        {
                            // The list is cached under the captured code before saving. Errors
                            // here are ignored, so the delete still completes.
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch
                        {
                        }


                    }
                }
            }
            catch (System.Exception)
            {

                throw;
            }

        }
    }
}
