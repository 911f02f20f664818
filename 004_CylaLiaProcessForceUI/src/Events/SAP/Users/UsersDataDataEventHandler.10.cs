/*
 * Reacts to data events on forms of type "20700". After an add or an update it resets the
 * production menu. Before a delete it reads the user code from the OUSR data source and fetches
 * that user's licence assignments under the company-assigned licence. After the delete it clears
 * any assigned entries and saves them. The two delete handlers share static fields, so the before
 * step must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Args;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbobsCOM;
using User = CylaLia.ProcessForce.UI.Security.User;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler: ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

           // Only events whose FormTypeEx is exactly "20700" are handled.
           return businessObjectInfo.FormTypeEx == "20700";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        /// <summary>
        /// Static, so it is shared by all instances and carries the deleted user's code from the
        /// before-delete step to the after-delete step.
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
                // Reset first, so a failed lookup leaves null and the after-delete step skips its
                // work rather than reusing an earlier user's list.
                userLicenses = null;
                string userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE",0).TrimEnd();
                _UpdateUserCode = userCode;
                // If no company licence id is set, user licences are loaded, then the id is read
                // again; if it is still empty, nothing is fetched.
                if (String.IsNullOrEmpty(CylaLia.Core.Licencing.LicenceManager.CompanyAssignedLicenceUid))
                {
                    CylaLia.Core.Licencing.PermissionsManager.LoadUserLicences();
                }
                string LicenceUid = CylaLia.Core.Licencing.LicenceManager.CompanyAssignedLicenceUid;
                if (!String.IsNullOrEmpty(LicenceUid))
                {
                    userLicenses = CylaLia.Core.Licencing.LicenceManager.GetUserLicences(userCode, LicenceUid);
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
                // Runs only when at least one entry is assigned. Every entry is then marked
                // unassigned, cached under the captured user code and saved, and any exception is
                // ignored.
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
