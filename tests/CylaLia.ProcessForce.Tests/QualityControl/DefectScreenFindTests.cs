using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The defects screen (menu DORBEFEN_42, form DORBEFEN_Defect) on a database of its own that holds
    /// the defect object (DORBEFEN_Defect over @DORBEFEN_ODEF) and its group table. The screen is
    /// opened behind the licence check; the client's Find menu entry switches it to find mode, where
    /// a defect is found by the code typed into its code field.
    /// </summary>
    public class DefectScreenFindTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qc_defect";
        readonly Company company;

        public DefectScreenFindTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_qc_defect'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_qc_defect", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);
            AddTable("DORBEFEN_ODEG", "Defect Groups", "DefGrpCode", "DefGrpName", "DefGrpRemarks");
            AddTable("DORBEFEN_ODEF", "Defects", "DefCode", "DefName", "DefRemarks", "DefGrpCode");
            var udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
            if (!udo.GetByKey("DORBEFEN_Defect"))
            {
                udo = (UserObjectsMD)company.GetBusinessObject(BoObjectTypes.oUserObjectsMD);
                udo.Code = "DORBEFEN_Defect";
                udo.Name = "DORBEFEN_Defect";
                udo.TableName = "DORBEFEN_ODEF";
                udo.ObjectType = BoUDOObjType.boud_MasterData;
                udo.CanFind = BoYesNoEnum.tYES;
                Assert.Equal(0, udo.Add());
            }
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var reset = new NpgsqlCommand(@"DELETE FROM ""@DORBEFEN_ODEF""; DELETE FROM ""@DORBEFEN_ODEG"";
                    INSERT INTO ""@DORBEFEN_ODEG"" (""Code"", ""Name"", ""U_DefGrpCode"", ""U_DefGrpName"") VALUES ('G1', 'G1', 'SURF', 'Surface');
                    INSERT INTO ""@DORBEFEN_ODEF"" (""Code"", ""Name"", ""U_DefCode"", ""U_DefName"", ""U_DefGrpCode"") VALUES ('1', '1', 'SCR', 'Scratch', 'SURF'), ('2', '2', 'DNT', 'Dent', 'SURF')", db))
                    reset.ExecuteNonQuery();
            }
        }

        void AddTable(string name, string description, params string[] fields)
        {
            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            if (table.GetByKey(name))
                return;
            table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            table.TableName = name;
            table.TableDescription = description;
            table.TableType = BoUTBTableType.bott_MasterData;
            Assert.Equal(0, table.Add());
            foreach (string field in fields)
            {
                var udf = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                udf.TableName = "@" + name;
                udf.Name = field;
                udf.Description = field;
                udf.Type = BoFieldTypes.db_Alpha;
                udf.EditSize = 100;
                Assert.Equal(0, udf.Add());
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void InFindModeTheDefectOfTheTypedCodeIsShown()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_42").LoadForm();
            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            Assert.Equal("defCodTbx", form.ActiveItem);

            ((Gui.EditText)form.Items.Item("defCodTbx").Specific).Value = "DNT";
            form.Items.Item("1").Click();

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            var defect = form.DataSources.DBDataSources.Item("@DORBEFEN_ODEF");
            Assert.Equal("Dent", defect.GetValue("U_DefName", 0).Trim());
            Assert.Equal("Surface", form.DataSources.UserDataSources.Item("DfGrNamDs").ValueEx);
        }
    }
}
