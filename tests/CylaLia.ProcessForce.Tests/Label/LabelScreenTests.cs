/*
 * Drives the Labels form through the UI API's internal user actions to add a label, then checks
 * the stored row and the cleared file name box. The label's user table, fields and object are
 * installed both on the prepared company and on the client's own company, because the form stores
 * through the client's company. Install returns early when the object already exists, so calling
 * it on both companies is harmless. A random code keeps this run's row apart from rows that
 * earlier runs left behind.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using SAPbouiCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.Tests.Label
{
    /// <summary>
    /// The Labels screen: a label typed into the form in add mode is stored by OK (the label data
    /// handler lets the add through), and the chosen file name is cleared after the add.
    /// </summary>
    public class LabelScreenTests
    {
        [Fact]
        public void LabelTypedInAddModeIsStoredAndTheFileNameCleared()
        {
            SAPbobsCOM.Company company = ApiDatabase.Prepare();
            Install(company);
            // For example "L" plus the first 8 hex digits of a Guid in "N" format gives a
            // 9-character code such as "L3f2a9c1b", well inside the 100-character field.
            string code = "L" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var api = new SboGuiApi();
            api.Connect("0");
            SAPbouiCOM.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            // the client stores forms' objects through its own company: the labels' object stands there too
            Install((SAPbobsCOM.Company)application.Company.GetDICompany());
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Walks the forms backwards because closing a form removes it from the collection and
            // shifts the indexes of the ones after it.
            for (int i = application.Forms.Count - 1; i >= 0; i--)
            {
                // a labels form another test left open (the form's UID is fixed) is closed first
                if (application.Forms.Item(i).TypeEx == "DORBEFEN_Label")
                {
                    application.Forms.Item(i).Close();
                }
            }
            SAPbouiCOM.Form form = FormDispatcher.Dispatch("DORBEFEN_61").LoadForm();
            // The mode is set before any value is typed, so the later OK press adds a record
            // rather than updating or searching.
            form.Mode = BoFormMode.fm_ADD_MODE;

            // The user action helpers are not public, so they are looked up by reflection; passing
            // true makes GetType throw if the type is missing instead of returning null.
            Type actions = typeof(SboGuiApi).Assembly.GetType("SAPbouiCOM.UserActions", true);
            MethodInfo set = actions.GetMethod("Set", BindingFlags.NonPublic | BindingFlags.Static);
            // Values go in through the items, as a user would type them, rather than straight into
            // the data sources.
            set.Invoke(null, new object[] { form, form.Items.Item("CodeTxt"), code });
            set.Invoke(null, new object[] { form, form.Items.Item("LabCodeTxt"), code });
            set.Invoke(null, new object[] { form, form.Items.Item("LabNameTxt"), "Pallet label" });
            // The file name is written straight into its user data source so the test can see
            // whether the add clears it.
            form.DataSources.UserDataSources.Item("FileNameDs").ValueEx = "pallet.lbl";
            actions.GetMethod("Press", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { form, form.Items.Item("1"), BoCellClickType.ct_Regular });

            // Points the DI connection at the client's company database before the recordset is
            // created, so the query reads where the form stored the label.
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", "Host=127.0.0.1;Username=postgres;Database=" + application.Company.DatabaseName);
            using (var rs = new CTRecordset(string.Empty))
            {
                rs.DoQuery("SELECT \"U_LabelName\" FROM \"@DORBEFEN_OLAB\" WHERE \"Code\" = @p0", code);
                // Exactly one row is expected for the random code; zero would mean the add did not
                // go through.
                Assert.Equal(1, rs.RecordCount);
                Assert.Equal("Pallet label", (string)rs.Fields.Item(0).Value);
            }
            // An empty value here shows that the file name chosen before the add was reset after
            // it.
            Assert.Equal(string.Empty, form.DataSources.UserDataSources.Item("FileNameDs").ValueEx);
        }

        /// <summary>The label table and object (UDO DORBEFEN_Label over DORBEFEN_OLAB) as the database install leaves them.</summary>
        static void Install(SAPbobsCOM.Company company)
        {
            // If the object already exists, the table and its fields are taken as present as well
            // and nothing else is checked.
            var udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
            if (udo.GetByKey("DORBEFEN_Label"))
            {
                return;
            }
            var table = company.GetBusinessObject(BoObjectTypes.oUserTables) as UserTablesMD;
            // The table and its three fields are created only together, when the table is missing;
            // an existing table is reused as it is.
            if (!table.GetByKey("DORBEFEN_OLAB"))
            {
                table.TableName = "DORBEFEN_OLAB";
                table.TableDescription = "Labels";
                table.TableType = BoUTBTableType.bott_MasterData;
                // Add returns 0 on success, so any other code fails the test right here.
                Assert.Equal(0, table.Add());
                foreach (string name in new[] { "LabelCode", "LabelName", "Remarks" })
                {
                    var field = company.GetBusinessObject(BoObjectTypes.oUserFields) as UserFieldsMD;
                    // Fields address the table with the "@" prefix, while the table itself was
                    // created under its name without it.
                    field.TableName = "@DORBEFEN_OLAB";
                    field.Name = name;
                    field.Description = name;
                    field.Type = BoFieldTypes.db_Alpha;
                    field.EditSize = 100;
                    Assert.Equal(0, field.Add());
                }
            }
            udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
            udo.Code = "DORBEFEN_Label";
            udo.Name = "DORBEFEN_OLAB";
            udo.TableName = "DORBEFEN_OLAB";
            udo.ObjectType = BoUDOObjType.boud_MasterData;
            udo.CanDelete = BoYesNoEnum.tYES;
            Assert.Equal(0, udo.Add());
        }
    }
}
