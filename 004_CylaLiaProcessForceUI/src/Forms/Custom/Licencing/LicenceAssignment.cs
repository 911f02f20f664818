/*
 * Drives the licence assignment form in the SAP Business One UI client. LoadForm reuses an open
 * instance of this form type or loads a new one from XML, and InitializeForm then fills it in.
 * Initialization starts the licence manager if needed, sets up the grids, shows the company name
 * and licence server settings, and checks that a licence exists for the current installation
 * number. When the company has an assigned licence, its modules and licence file data are written
 * to the form through LicencingUIHelper. Expected licence errors are reported on the status bar,
 * while unexpected ones are also rethrown as a connection error.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.License.Client.Exceptions;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Events.Helpers.Licencing;
using SAPbouiCOM;
using System.Net.Http;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Licencing
{
    [LoadForm("DORBEFEN_LicAssign", "UI\\Forms\\Custom\\Licencing\\DORBEFEN_LicenceAssignment.xml", new[] { "DORBEFEN_67" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForce)]
    public class LicenceAssignment : AbstractFormInitializer
    {
        public LicenceAssignment() : base(ConnectionHolder.Application)
        {
        }

        // Switches the form to its fldAssign tab, which InitializeForm does before freezing the
        // form for the rest of its setup.
        private void SelectDefaultFolder(Form form)
        {
            ((Folder)form.Items.Item("fldAssign").Specific).Select();
        }

        // Returns a translation key rather than display text: "OK" when the licence manager finds
        // a licence for the company's installation id, otherwise the key for a changed or invalid
        // installation number, which the caller translates for the status bar.
        private string validateCurrentLicenceForChangeInstallationNo()
        {
            var licToChange = LicenceManager.GetLicenseInfoByInstallationNumber(ConnectionHolder.Application.Company.InstallationId);
            if (licToChange == null)
            {
                return "DORBEFEN_ProcessForceLicenceInvalidInstallationNoChanged";
            }
            return "OK";
        }

        public override void InitializeForm(Form form)
        {
            string validationResult;
            UserDataSource udsSelLic;
            // The licence manager is initialized only once, using the server address and port from
            // the configuration entry stored under the empty-string key.
            if (!LicenceManager.IsInitialized)
                LicenceManager.InitializeLicenseManager(
                    ConfigurationHolder.Configuration[""].LicenseServerAddress,
                    ConfigurationHolder.Configuration[""].LicenseServerPort,
                    "");
            SelectDefaultFolder(form);

            // Redraw is suspended while items are set up; the finally block unfreezes and shows
            // the form even when an exception escapes.
            form.Freeze(true);
            try
            {
                var grdLicAssg = form.Items.Item("grdLicAssg").Specific as Grid;
                grdLicAssg.Columns.Item("RowsHeader").Visible = false;

                var grdUsers = form.Items.Item("grdUsers").Specific as Grid;
                grdUsers.Columns.Item("RowsHeader").Visible = false;
                grdUsers.Columns.Item("UserName").TitleObject.Sortable = true;

                var grdLicType = form.Items.Item("grdLicType").Specific as Grid;
                grdLicType.Columns.Item("RowsHeader").Visible = false;

                var tbxCompany = form.Items.Item("tbxCompany").Specific as EditText;
                if (tbxCompany != null)
                {
                    tbxCompany.Value = ConnectionHolder.Company.CompanyName;
                }

                form.DataSources.UserDataSources.Item("udsLicServ").ValueEx = ConfigurationHolder.Configuration[""].LicenseServerAddress;
                form.DataSources.UserDataSources.Item("udsLSPort").ValueEx = ConfigurationHolder.Configuration[""].LicenseServerPort;

                // The licence checks and data loading run only when the tbxLicServ item is an edit
                // text box.
                if (form.Items.Item("tbxLicServ").Specific is EditText)
                {
                    try
                    {
                        validationResult = validateCurrentLicenceForChangeInstallationNo();
                        if (validationResult != "OK")
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage(validationResult),
                                BoMessageTime.bmt_Medium,
                                BoStatusBarMessageType.smt_Error);
                        }
                        udsSelLic = form.DataSources.UserDataSources.Item("udsSelLic");
                        // The selected licence is shown as installation number followed by
                        // localization in parentheses, so number "123" with localization "PL"
                        // gives "123(PL)". It is cleared when the number is empty or validation
                        // did not return "OK".
                        if (string.IsNullOrEmpty(LicenceManager.CompanyLicenceInfo.InstallationNumber) || validationResult != "OK")
                            udsSelLic.ValueEx = "";
                        else
                            udsSelLic.ValueEx = $"{LicenceManager.CompanyLicenceInfo.InstallationNumber}({LicenceManager.CompanyLicenceInfo.LocalizationDesc})";

                        // Module and licence file data are loaded only when the company has an
                        // assigned licence uid.
                        if (!string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                        {
                            LicencingUIHelper.FillModuleLicencesTable(form,
                                LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));

                            LicencingUIHelper.SetLicenceFileData(form, LicenceManager.GetLicenceFileInfo());
                        }
                    }
                    catch (AssignCompanyLicenceException e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    catch (LicenseServerException e) when (e.InnerException is HttpRequestException)
                    {
                        form.DataSources.UserDataSources.Item("udsSelLic").ValueEx = "";
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AssignedLicenceNotOnServer"), BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Warning);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        throw new LicenceServiceConnectionError(Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), e);
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }


        public override Form LoadForm(string xmlString = null)
        {
            Form form = null;
            try
            {
                // Asks for the first instance of this form type. An exception here, such as when
                // no instance is open, is ignored so that form stays null and a new form is loaded
                // from the base class.
                form = ConnectionHolder.Application.Forms.GetForm(FormTypeEx, 1);
            }
            catch
            {
            }
            if (form == null)
                form = base.LoadForm();
            form.Visible = true;
            return form;
        }

        // These nested classes and the DataSources group below contain only empty public
        // constructors.
        public class Controls
        {
            public Controls()
            {
            }
        }

        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
