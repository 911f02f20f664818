/*
 * Refreshes the production menu after a user is added or updated on form type "20700", and clears
 * a deleted user's licence assignments. OnFormDataDeleteBefore reads the user code and licences
 * into static fields, and OnFormDataDeleteAfter uses them, so the two must run in that order.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Licencing;
using CylaLia.License.Client.Models;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users {
    [EnableEvent("20700")]
    internal class UsersDataDataEventHandler: ApplicationDataEvent {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // Only events from form type "20700" are accepted.
            return businessObjectInfo.FormTypeEx == "20700";
        }
        
        public UsersDataDataEventHandler() {}

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                SapMenuInitializer.SetProductionMenu();
            } catch (Exception) {
                // The catch only rethrows, so menu setup errors still reach the caller.
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                SapMenuInitializer.SetProductionMenu();
            } catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Static, so this state is shared across instances and passed between the two delete
        /// steps.
        /// </summary>
        static string _UpdateUserCode = "";
        static List<UserLicenseAssignment>? userLicenses = null;

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // Reset first, so a failed lookup leaves null and the after step does nothing.
                userLicenses = null;
                var code = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = code;
                // If no company key is set yet, licences are loaded once and the key is read
                // again; if it is still empty, the list stays null.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    PermissionsManager.LoadUserLicences();
                
                var cmpLicKey = LicenceManager.CompanyAssignedLicenceUid;

                if (!String.IsNullOrEmpty(cmpLicKey)) {
                    userLicenses = LicenceManager.GetUserLicences(code, cmpLicKey);
                }
            } catch (Exception) {}
        }
        
        

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo){
            try {
                if (userLicenses != null) {
                    // The list is written only if at least one licence is assigned. For example,
                    // with three licences and one assigned, all three become unassigned, are
                    // cached under the saved user code, and are saved.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0) {
                        userLicenses.ForEach(e => e.Assigned = false);
                        try {
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        } catch (Exception) {}
                    }

                }
            } catch (Exception) {
                throw;
            }
        }
    }
}
