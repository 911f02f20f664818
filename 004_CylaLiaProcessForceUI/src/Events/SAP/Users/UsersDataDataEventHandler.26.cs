/*
 * Reacts to data events on user forms of type 20700. After a user is added or updated, it resets
 * the production menu. A delete runs in two steps that share static fields: the before-handler
 * records the user code and that user's licence assignments, and the after-handler unassigns them
 * and saves the change. Exceptions from loading or saving are caught and ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Licencing;
using NLog;
using System.Windows.Forms;
using CylaLia.License.Data;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent(UserFormType)]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        private const string UserFormType = "20700";

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are not handled.
            return businessObjectInfo.FormTypeEx == UserFormType;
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
        /// Static, so the value set in the delete-before handler is still there for the
        /// delete-after handler.
        /// </summary>
        static string _UpdateUserCode = "";

        static List<UserLicenseAssignment> userLicenses = null;

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Cleared first so that if the lookup fails, the after-handler finds null and does
                // nothing.
                userLicenses = null;
                _UpdateUserCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();

                // Licences are loaded only when no company licence uid is set yet. If it is still
                // empty after loading, no list is fetched.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    CylaLia.Core.Licencing.PermissionsManager.LoadUserLicences();
                }
                if (!string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(_UpdateUserCode, LicenceManager.CompanyAssignedLicenceUid);
                }
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // A list with nothing assigned skips the save.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e =>
                    {
                        e.Assigned = false;
                    });
                    try
                    {
                        // The cleared list is cached for the user before the assignments are
                        // saved.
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
