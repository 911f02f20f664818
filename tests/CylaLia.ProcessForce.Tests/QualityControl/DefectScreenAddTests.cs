using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The defects screen (menu DORBEFEN_42) on a database of its own with 001's defect object: its
    /// code field is the defect's own code (U_DefCode), not the object's key, so a new defect added
    /// there is saved under the table's next free Code.
    /// </summary>
    public class DefectScreenAddTests
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qc_defect_add";

        [Fact]
        public void ANewDefectIsSavedUnderTheTablesNextCode()
        {
            FreshDatabase.Make("sbo_test_qc_defect_add", "QualityControl.Defect", "QualityControl.DefectGroup");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_ODEF"" (""Code"", ""Name"", ""U_DefCode"", ""U_DefName"") VALUES ('1', '1', 'SCR', 'Scratch'), ('2', '2', 'DNT', 'Dent')", db))
                    insert.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_42").LoadForm();
            api.GetApplication().ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("defCodTbx").Specific).Value = "CRK";
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""Code"" FROM ""@DORBEFEN_ODEF"" WHERE ""U_DefCode"" = 'CRK'", db))
                    Assert.Equal("3", read.ExecuteScalar());
            }
        }
    }
}
