/*
 * Handles data events for form type "20700": after an add or update it refreshes the production
 * menu, and around a delete it releases the deleted user's licence assignments. Before the delete,
 * it reads the user code from the OUSR data source and loads that user's licences for the
 * company's assigned licence. After the delete, it marks every loaded licence as unassigned and
 * saves the result. Both delete steps share the static fields, so the delete-before step must run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.UI.Events.Helpers;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    class UsersDataDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are not handled here.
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
        /// These fields carry the user code and licence list from the delete-before step to the
        /// delete-after step, and they hold only the most recent delete.
        /// </summary>
        private static string _UpdateUserCode ="";
        private static List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The list is cleared first, so a failed lookup leaves it null and the
                // delete-after step changes nothing.
                userLicenses = null;
                _UpdateUserCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                // When no company licence id is set, user licences are loaded first and the id is
                // read again.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                var licenceId = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenceId))
                {
                    userLicenses = LicenceManager.GetUserLicences(_UpdateUserCode, licenceId);
                }
            }
            catch (Exception exception) { }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    // Nothing is written unless at least one entry is assigned; then every entry
                    // is unassigned, so two assigned out of three gives three unassigned.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        userLicenses.ForEach(e =>
                        {
                            e.Assigned = false;
                        });
                        try
                        {
                            // The cache is keyed by the user code captured before the delete, and
                            // it is written before the save.
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch (Exception e) { }
                    }
                }
            }
            catch (Exception exception) { }
        }

        
    }
}
