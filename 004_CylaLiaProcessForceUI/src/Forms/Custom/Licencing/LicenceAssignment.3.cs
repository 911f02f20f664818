/*
 * Prepares the licence assignment screen. InitializeForm selects the assignment folder, hides grid
 * row headers, and fills the company name and licence server address and port. It then checks that
 * the current installation number still has licence info, and shows the selected licence and its
 * modules when a company licence is assigned. LoadForm reuses an already open instance of this
 * form type and loads a new one only when none is found.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.UI.Events.Helpers.Licencing;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Licencing
{

    /// <summary>
    /// Registers this screen under form type "DORBEFEN_67" and requires a ProcessForceTeam licence.
    /// </summary>
    [LoadForm(@"UI\Forms\Custom\Licencing\DORBEFEN_LicenceAssignment.xml", new string[] { "DORBEFEN_67" }, RequiredLicenceType.ProcessForceTeam)]
    public class LicenceAssignment : AbstractFormInitializer
    {

        // Unlike the other forms, takes no parameter and passes the Application held by
        // ConnectionHolder to the base.
        public LicenceAssignment() :base(ConnectionHolder.Application)
        { 
        }
        private void SelectDefaultFolder(Form form)
        {
            (form.Items.Item("fldAssign").Specific as Folder).Select();
        }

        // Returns a translation key when no licence info exists for the company's InstallationId,
        // and the sentinel "OK" otherwise; the caller compares against "OK" and translates the
        // key.
        private string validateCurrentLicenceForChangeInstallationNo()
        {
            if (LicenceManager.GetLicenseInfoByInstallationNumber(ConnectionHolder.Application.Company.InstallationId) == null)
            {
                return "DORBEFEN_ProcessForceLicenceInvalidInstallationNoChanged";
            }
            return "OK";
        }
        // The folder is selected before the freeze begins. The finally block unfreezes and shows
        // the form on every path, including when a wrapped exception is thrown.
        public override void InitializeForm(Form form)
        {
            SelectDefaultFolder(form);
            form.Freeze(true);
            try
            {
                (form.Items.Item("grdLicAssg").Specific as Grid).Columns.Item("RowsHeader").Visible = false;
                Grid grid = form.Items.Item("grdUsers").Specific as Grid;
                grid.Columns.Item("RowsHeader").Visible = false;
                grid.Columns.Item("UserName").TitleObject.Sortable = true;
                (form.Items.Item("grdLicType").Specific as Grid).Columns.Item("RowsHeader").Visible = false;

                var companyEditText = form.Items.Item("tbxCompany").Specific as EditText;
                if (companyEditText != null)
                {
                    companyEditText.Value = ConnectionHolder.Company.CompanyName;
                }
                form.DataSources.UserDataSources.Item("udsLicServ").ValueEx = ConfigurationHolder.Configuration[""].LicenseServerAddress;
                form.DataSources.UserDataSources.Item("udsLSPort").ValueEx = ConfigurationHolder.Configuration[""].LicenseServerPort;
                // The licence check and licence display run only when "tbxLicServ" is an EditText.
                if (form.Items.Item("tbxLicServ").Specific is EditText)
                {
                    try
                    {
                        var licInfoMode = validateCurrentLicenceForChangeInstallationNo();
                        if (licInfoMode!="OK")
                        {
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(licInfoMode), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Error);
                        }

                        var udsSelLic = form.DataSources.UserDataSources.Item("udsSelLic");
                        // Left empty when there is no installation number or the check failed.
                        // Otherwise it shows number and localization, for example "0012345" and
                        // "DE" give "0012345(DE)".
                        if (String.IsNullOrEmpty(LicenceManager.CompanyLicenceInfo.InstallationNumber)|| licInfoMode!="OK")
                        {
                            udsSelLic.ValueEx = "";
                        }
                        else
                        {
                             udsSelLic.ValueEx =  LicenceManager.CompanyLicenceInfo.InstallationNumber + "(" + LicenceManager.CompanyLicenceInfo.LocalizationDesc + ")";
                        }
                               

                        // Module and licence file data are filled only when a company licence UID
                        // is assigned.
                        if (!String.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                        {
                            LicencingUIHelper.FillModuleLicencesTable(form, LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));
                            LicencingUIHelper.SetLicenceFileData(form,LicenceManager.GetLicenceFileInfo());
                        }

                    }
                    catch (AssignCompanyLicenceException ex)
                    {
                        // Assignment errors are only shown briefly on the status bar, and
                        // initialization continues.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (Exception ex)
                    {
                        // Any other error is shown, then rethrown as LicenceServiceConnectionError
                        // with a translated message and the original as inner exception.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        throw new LicenceServiceConnectionError( Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"),ex);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

        // Looks up an open form of this type with instance count 1; any exception from that lookup
        // is treated as "not open". It calls base.LoadForm only when nothing was found, so
        // reopening returns the existing form made visible.
        public override Form LoadForm()
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.GetForm(this.FormTypeEx, 1);
            }
            catch { }
            if (form == null)
                form = base.LoadForm();
            form.Visible = true;
            return form;
        }

        // Has no members, like DataSources and ChooseFromLists below; this screen's item and data
        // source ids appear as literals in InitializeForm.
        public class Controls
        {

        }

        public class DataSources
        {
            public class DataTables
            {

            }

            public class DbDataSources
            {

            }
            public class UserDataSources
            {

            }
        }

        public class ChooseFromLists
        {

        }


    }
}
