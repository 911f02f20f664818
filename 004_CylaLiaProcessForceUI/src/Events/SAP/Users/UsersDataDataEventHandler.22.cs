/*
 * Handles data events on forms of type 20700. After an add or update it refreshes the production
 * menu, and around a delete it releases the deleted user's licence assignments. The delete-before
 * step reads the user code from the OUSR data source and loads that user's licences into static
 * fields. The delete-after step reads those fields, so it depends on the before step having run
 * first.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License.Client.Models;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events for any other form type are not handled by the overrides below.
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

        /// <summary>
        /// Both static fields are shared by every instance of the handler and carry state from
        /// OnFormDataDeleteBefore to OnFormDataDeleteAfter.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<UserLicenseAssignment> userLicenses = null;

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                userLicenses = null;
                _UpdateUserCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR")
                    .GetValue("USER_CODE", 0).TrimEnd();

                // Licences are loaded only if no company licence is known yet; if it is still
                // empty afterwards, userLicenses stays null and the after-delete step does
                // nothing.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }

                var licenceUid = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenceUid))
                {
                    userLicenses = LicenceManager.GetUserLicences(_UpdateUserCode, licenceUid);
                }
            }
            catch
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (userLicenses != null)
            {
                // Saves only when at least one licence is assigned. For example, with three
                // licences and one assigned, all three are marked unassigned and then cached and
                // saved.
                if (userLicenses.Where(w => w.Assigned).Count() > 0)
                {
                    userLicenses.ForEach(e => e.Assigned = false);
                    try {
                        LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                        LicenceManager.SaveLicenceAssigment();
                    }catch(Exception)
                    {
                    }  
                }
            }
        }
    }
}
