/*
 * Reacts to data events on forms of type "20700". After a record is added or updated, it rebuilds
 * the production menu. A delete is handled in two calls that share the static fields: the
 * before-delete step records the user code and that user's licence list while the record still
 * exists, and the after-delete step marks those licences unassigned and saves them. Exceptions in
 * either step are swallowed, so a failure never blocks the delete.
 */
using CylaLia.Core.DI.Database;
using System.Linq;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Licencing;
using CylaLia.License.Data;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [Core.UI.Attributes.EnableEvent("20700")]
    class UsersDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override bool HandleEvent(
          ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public override void OnFormDataAddAfter(
          ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        public override void OnFormDataUpdateAfter(
          ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SapMenuInitializer.SetProductionMenu();
        }

        static string _UpdateUserCode = "";
        static System.Collections.Generic.List<UserLicenseAssignment> userLicenses = null;
        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Cleared first so that, if the lookup below fails, the after-delete step cannot
                // act on a list left over from an earlier delete.
                userLicenses = null;
                    // Reads the user code from the first row of OUSR, with trailing padding
                    // trimmed.
                    string userCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = userCode;
                // Licences are loaded only on demand. If the company licence UID is still empty
                // afterwards, the list stays null and the after-delete step does nothing.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    CylaLia.Core.Licencing.PermissionsManager.LoadUserLicences();
                }
                string licenceUID = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(licenceUID))
                {
                    userLicenses = LicenceManager.GetUserLicences(userCode, licenceUID);
                }
            }
            catch (Exception)
            {

            }
        }
        public override void OnFormDataDeleteAfter(
         ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    // Saves only when at least one licence is assigned. For example, with three
                    // licences and one assigned, all three are set to false and saved; with none
                    // assigned, nothing is saved.
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        userLicenses.ForEach(e => e.Assigned = false);
                        try
                        {
                            // The changed list is cached for the recorded user before the
                            // assignments are saved.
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
