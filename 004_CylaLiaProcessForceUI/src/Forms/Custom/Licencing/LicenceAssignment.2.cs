/*
 * Drives the licence assignment form. LoadForm reuses an open instance of this form type when the
 * lookup finds one, and otherwise loads a new one; both paths return the form visible.
 * InitializeForm selects the assignment folder, prepares three grids, and fills in the company
 * name and licence server settings. It then checks that a licence exists for the company's
 * installation number and sets the selected-licence text from that result. When a company licence
 * UID is assigned, it also fills the module table and the licence file details. Assignment errors
 * go to the status bar, and any other error is shown and rethrown as a licence service connection
 * error.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Licencing;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.UI.Events.Helpers.Licencing;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Licencing
{
    [CylaLia.Core.UI.Attributes.LoadForm("UI\\Forms\\Custom\\Licencing\\DORBEFEN_LicenceAssignment.xml", new string[] { "DORBEFEN_67" }, RequiredLicenceType.Any, RequiredLicenceType.Any)]
    public class LicenceAssignment : AbstractFormInitializer
    {
        // Unlike the other initializers, this one takes no argument and uses the shared
        // connection's application.
        public LicenceAssignment() : base(ConnectionHolder.Application) { }

        // Brings the "fldAssign" folder to the front. This is done before the freeze in
        // InitializeForm.
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Folder folder = (SAPbouiCOM.Folder)form.Items.Item("fldAssign").Specific;
            folder.Select();
        }

        // Returns either a translation key for an invalid installation number or the literal "OK".
        // Callers compare the result with "OK" to decide between the two.
        private string validateCurrentLicenceForChangeInstallationNo()
        {
            var licInfo = LicenceManager.GetLicenseInfoByInstallationNumber(ConnectionHolder.Application.Company.InstallationId);
            if (licInfo == null)
            {
                return "DORBEFEN_ProcessForceLicenceInvalidInstallationNoChanged";
            }
            return "OK";
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The folder is selected before the freeze and outside the try, so an error here skips
            // the finally.
            SelectDefaultFolder(form);
            form.Freeze(true);
            try
            {
                SetupGrids(form);
                FillCompanyName(form);
                FillLicenceServerUserDataSources(form);
                // If the licence server item is not an EditText, the method returns early, yet the
                // finally still unfreezes and shows the form.
                if (!(form.Items.Item("tbxLicServ").Specific is SAPbouiCOM.EditText)) { return; }
                try
                {
                    string message = validateCurrentLicenceForChangeInstallationNo();
                    // A failed check is shown as a translated error in the status bar, and
                    // initialization continues.
                    if (!string.Equals(message, "OK"))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage(message), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    SAPbouiCOM.UserDataSource udsSelLic = form.DataSources.UserDataSources.Item("udsSelLic");
                    // The text is empty when there is no installation number or the check failed.
                    // Otherwise it has the form "number(localization)", e.g. "A1(X)" for
                    // installation number A1 and localization X.
                    if (string.IsNullOrEmpty(LicenceManager.CompanyLicenceInfo.InstallationNumber) || !string.Equals(message, "OK"))
                    {
                        udsSelLic.ValueEx = "";
                    }
                    else
                    {
                        udsSelLic.ValueEx = string.Format("{0}({1})", LicenceManager.CompanyLicenceInfo.InstallationNumber, LicenceManager.CompanyLicenceInfo.LocalizationDesc);
                    }

                    // Module licences and licence file data are loaded only when a company licence
                    // UID is assigned; otherwise those parts stay empty.
                    if (!string.IsNullOrEmpty(LicenceManager.CompanyAssignedLicenceUid))
                    {
                        LicencingUIHelper.FillModuleLicencesTable(form,LicenceManager.GetAvailableModulesFromLicence(LicenceManager.CompanyAssignedLicenceUid));
                        LicencingUIHelper.SetLicenceFileData(form,LicenceManager.GetLicenceFileInfo());
                    }
                }
                catch (AssignCompanyLicenceException assignException)
                {
                    // An assignment failure is only reported to the user; initialization goes on
                    // to the finally.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(assignException.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    // Any other error is shown and then rethrown wrapped, with the original as
                    // inner exception; the finally still runs first.
                    throw new LicenceServiceConnectionError(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CannotConnectLicenceService"), e);
                }
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }              
        }

        // Looks up the first instance of this form type and reuses it, so the form is not opened
        // twice.
        public override SAPbouiCOM.Form LoadForm()
        {
            SAPbouiCOM.Form form = null;

            try
            {
                // Any exception from the lookup is swallowed and leaves form null, which sends
                // control to the base loader.
                form = ConnectionHolder.Application.Forms.GetForm(FormTypeEx, 1);
            }
            catch { }

            if (form == null)
            {
                form = base.LoadForm();
            }

            // Both the reused and the newly loaded form are made visible before they are returned.
            form.Visible = true;
            return form;
        }
        // Copies the licence server address and port from the configuration into their user data
        // sources.
        private static void FillLicenceServerUserDataSources(SAPbouiCOM.Form form)
        {
            form.DataSources.UserDataSources.Item("udsLicServ").ValueEx = ConfigurationHolder.Configuration[""].LicenseServerAddress; 
            form.DataSources.UserDataSources.Item("udsLSPort").ValueEx = ConfigurationHolder.Configuration[""].LicenseServerPort;
        }

        // Prepares the assignment, users and licence type grids in that order.
        private static void SetupGrids(SAPbouiCOM.Form form)
        {
            SetupLicenceAssigmentGrid(form);
            SetupUsersGrid(form);
            SetupLicenceTypeGrid(form);
        }

        private static void SetupLicenceTypeGrid(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Grid grid = form.Items.Item("grdLicType").Specific as SAPbouiCOM.Grid;
            // Hides the row header column.
            grid.Columns.Item("RowsHeader").Visible = false;
        }

        private static void SetupUsersGrid(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Grid grid = form.Items.Item("grdUsers").Specific as SAPbouiCOM.Grid;
            grid.Columns.Item("RowsHeader").Visible = false;
            // Besides hiding the row headers, lets the users grid be sorted by user name.
            grid.Columns.Item("UserName").TitleObject.Sortable = true;
        }

        private static void SetupLicenceAssigmentGrid(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Grid grid = form.Items.Item("grdLicAssg").Specific as SAPbouiCOM.Grid;
            grid.Columns.Item("RowsHeader").Visible = false;
        }

        // The "as" cast yields null for a non-EditText item, so the name is written only when the
        // item is an EditText.
        private static void FillCompanyName(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.EditText editText = form.Items.Item("tbxCompany").Specific as SAPbouiCOM.EditText;
            if (editText != null)
            {
                editText.Value = ConnectionHolder.Company.CompanyName;
            }
        }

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

        // Uses the same lookup-or-load steps as the parameterless overload; xmlString is not
        // passed to base.LoadForm.
        public override Form LoadForm(string xmlString = null)
        {
            Form form = null;
            try
            {
                form = ConnectionHolder.Application.Forms.GetForm(FormTypeEx, 1);
            }
            catch
            {
            }
            // A null result, whether from the swallowed lookup error or no match, leads to a fresh
            // load.
            if (form == null)
                form = base.LoadForm();
            form.Visible = true;
            return form;
        }
    }
}
