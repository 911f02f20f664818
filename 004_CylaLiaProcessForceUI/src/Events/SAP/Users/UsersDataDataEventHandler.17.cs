/*
 * Handles data events on forms of type "20700". After a record is added or updated, it refreshes
 * the production menu. Around a delete, it releases the deleted user's licence assignments. The
 * delete-before handler stores the user code and that user's licences in static fields, and the
 * delete-after handler reads them, so both must run in that order for the same record.
 */
using System;
using System.Linq;
using System.Security.Policy;
using System.Windows.Forms;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Enums;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Common;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.License.Client.Models;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Users
{
    [EnableEvent("20700")]
    [LogEvents]
    internal class UsersDataDataEventHandler : ApplicationDataEvent
    {
        static string _UpdateUserCode = "";
        /// <summary>
        /// Stays null when no company licence UID is available or the lookup throws; in either case
        /// the delete-after handler does nothing.
        /// </summary>
        static System.Collections.Generic.List<UserLicenseAssignment> userLicenses = null;

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "20700";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Add and update share this refresh, and any exception propagates unchanged.
                SapMenuInitializer.SetProductionMenu();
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
                SapMenuInitializer.SetProductionMenu();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Cleared first, so a failed lookup cannot leave an earlier delete's licences to
                // be released.
                userLicenses = null;
                string UpdateUserCode = businessObjectInfo.CurrentForm.DataSources.DBDataSources.Item("OUSR").GetValue("USER_CODE", 0).TrimEnd();
                _UpdateUserCode = UpdateUserCode;

                // Licences are loaded only when no company UID is cached yet; if the UID is still
                // empty afterwards, no user licences are fetched.
                if (string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                {
                    PermissionsManager.LoadUserLicences();
                }
                string CurrentAssignedUIDs = LicenceManager.CompanyAssignedLicenceUid;
                if (!string.IsNullOrEmpty(CurrentAssignedUIDs))
                {
                    userLicenses = LicenceManager.GetUserLicences(UpdateUserCode, CurrentAssignedUIDs);
                }
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (userLicenses != null)
                {
                    if (userLicenses.Where(w => w.Assigned).Count() > 0)
                    {
                        // Every entry is unassigned, not just the assigned ones, before the list
                        // is cached under the stored user code and saved.
                        userLicenses.ForEach((e) => { e.Assigned = false; });
                        try
                        {
                            LicenceManager.CacheUserLicenceAssigment(_UpdateUserCode, userLicenses);
                            LicenceManager.SaveLicenceAssigment();
                        }
                        catch (Exception ex)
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
