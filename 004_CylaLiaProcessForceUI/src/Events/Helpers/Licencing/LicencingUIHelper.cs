/*
 * Moves licence data between client model lists and the SAP Business One form's data sources. The
 * Fill methods empty a named DataTable and append one row per list item. GetUserLicenceAssigment
 * reads the "dtLicAssg" rows back into assignment objects, so it returns whatever that table holds
 * after FillUserLicencesTable and any edits made on the form. The Set methods copy array elements
 * by position into user data sources, and ClearLicenceData empties those same sources and the
 * assignment table. Every method rethrows any exception it catches.
 */
using SAPbouiCOM;

using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers.Licencing
{
    internal class LicencingUIHelper
    {
        internal static void FillUserLicencesTable(Form frm, List<CylaLia.License.Client.Models.UserLicenseAssignment> userLicences)
        {
            try
            {
                // Freezing stops the form from redrawing while each row is added; the form is
                // unfrozen after the loop ends.
                frm.Freeze(true);
                var dt = frm.DataSources.DataTables.Item("dtLicAssg");
                dt.Rows.Clear();
                foreach (var licence in userLicences)
                {
                    // Adds one empty row, so Count - 1 is that row's index; with two licences the
                    // rows get index 0 and then 1.
                    dt.Rows.Add(1);
                    var index = dt.Rows.Count - 1;
                    dt.SetValue("LicType", index, licence.LicenceUid);
                    // The licence UID is the key for the translated display text, while "LicType"
                    // keeps the raw UID that GetUserLicenceAssigment reads back.
                    dt.SetValue("LicDispNme", index, Core.Translations.Translation.GetTranslatedMessage(licence.LicenceUid));
                    dt.SetValue("Available", index, licence.Available);
                    // The boolean is stored as "Y" or "N", the same flag that
                    // GetUserLicenceAssigment turns back into a boolean.
                    dt.SetValue("Selected", index, licence.Assigned ? "Y" : "N");
                }
                frm.Freeze(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal static void FillLicencesTable(Form frm, List<CylaLia.License.Client.Models.LicenseInfo> licences)
        {
            try
            {
                var dt = frm.DataSources.DataTables.Item("dtLicences");
                dt.Rows.Clear();
                foreach (var licence in licences)
                {
                    dt.Rows.Add(1);
                    var index = dt.Rows.Count - 1;
                    // Row numbers shown on the form start at 1, so index 0 shows as 1.
                    dt.SetValue("rowNum", index, index + 1);
                    dt.SetValue("LicenceUid", index, licence.LicenseUid);
                    // Display text is the installation number followed by the localization in
                    // brackets, e.g. "123" and "DE" give "123(DE)".
                    dt.SetValue("LicenceDisp", index, string.Format("{0}({1})", licence.InstallationNumber, licence.LocalizationDesc));
                    dt.SetValue("LicenceSAPVer", index, licence.SAPVersion);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal static List<CylaLia.License.Client.Models.UserLicenseAssignment> GetUserLicenceAssigment(Form frm, string userId)
        {
            try
            {
                var res = new List<CylaLia.License.Client.Models.UserLicenseAssignment>();
                var dt = frm.DataSources.DataTables.Item("dtLicAssg");
                // Reads the row count once; an empty table returns an empty list.
                for (int rowNum = dt.Rows.Count, i = 0; i < rowNum; i++)
                {
                    var licInfo = new CylaLia.License.Client.Models.UserLicenseAssignment();
                    licInfo.LicenceUid = dt.GetValue("LicType", i);
                    string s = dt.GetValue("Selected", i);
                    // Only "Y" counts as assigned; any other value, blank included, gives false.
                    licInfo.Assigned = s == "Y" ? true : false;
                    licInfo.Available = dt.GetValue("Available", i);
                    // Every returned item gets the userId passed in, not a value from the table.
                    licInfo.UserName = userId;
                    res.Add(licInfo);
                }
                return res;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal static void FillModuleLicencesTable(Form frm, List<string> moduleLicences)
        {
            try
            {
                var dt = frm.DataSources.DataTables.Item("dtLicTypes");
                dt.Rows.Clear();
                foreach (var m in moduleLicences)
                {
                    dt.Rows.Add(1);
                    var index = dt.Rows.Count - 1;
                    dt.SetValue("LicenceUid", index, m);
                    // As in FillUserLicencesTable, the raw UID is stored next to its translated
                    // text.
                    dt.SetValue("LicenceDisp", index, Core.Translations.Translation.GetTranslatedMessage(m));
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal static void SetLicenceFileData(Form frm, string[] licenceFileInfo)
        {
            try
            {
                // Needs at least two elements; a shorter array throws IndexOutOfRangeException,
                // which is rethrown.
                frm.DataSources.UserDataSources.Item("udsLicLoc").ValueEx = licenceFileInfo[0];
                frm.DataSources.UserDataSources.Item("udsLicVer").ValueEx = licenceFileInfo[1];
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal static void SetModuleLicenceData(Form frm, string[] licenceInfo)
        {
            try
            {
                // Elements 0 to 3 go to the four sources in order, so the array must have at least
                // four entries.
                frm.DataSources.UserDataSources.Item("udsLicQty").ValueEx = licenceInfo[0];
                frm.DataSources.UserDataSources.Item("udsLicFree").ValueEx = licenceInfo[1];
                frm.DataSources.UserDataSources.Item("udsLicSDte").ValueEx = licenceInfo[2];
                frm.DataSources.UserDataSources.Item("udsLicEDte").ValueEx = licenceInfo[3];
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal static void ClearLicenceData(Form frm)
        {
            try
            {
                // Blanks the same four sources that SetModuleLicenceData fills, then clears the
                // user grid's selection and the assignment rows.
                frm.DataSources.UserDataSources.Item("udsLicQty").ValueEx = "";
                frm.DataSources.UserDataSources.Item("udsLicFree").ValueEx = "";
                frm.DataSources.UserDataSources.Item("udsLicSDte").ValueEx = "";
                frm.DataSources.UserDataSources.Item("udsLicEDte").ValueEx = "";
                (frm.Items.Item("grdUsers").Specific as Grid).Rows.SelectedRows.Clear();
                frm.DataSources.DataTables.Item("dtLicAssg").Rows.Clear();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
