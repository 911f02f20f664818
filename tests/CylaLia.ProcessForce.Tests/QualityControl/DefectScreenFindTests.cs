using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// The defects screen (menu DORBEFEN_42, form DORBEFEN_Defect) on a database of its own with 001's
    /// defect object (DORBEFEN_Defect over @DORBEFEN_ODEF) and its group table. The screen is
    /// opened behind the licence check; the client's Find menu entry switches it to find mode, where
    /// a defect is found by the code typed into its code field.
    /// </summary>
    public class DefectScreenFindTests : IDisposable
    {
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qc_defect";
        readonly Company company;

        public DefectScreenFindTests()
        {
            company = FreshDatabase.Make("sbo_test_qc_defect", "QualityControl.Defect", "QualityControl.DefectGroup");
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var reset = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_ODEG"" (""Code"", ""Name"", ""U_DefGrpCode"", ""U_DefGrpName"") VALUES ('G1', 'G1', 'SURF', 'Surface');
                    INSERT INTO ""@DORBEFEN_ODEF"" (""Code"", ""Name"", ""U_DefCode"", ""U_DefName"", ""U_DefGrpCode"") VALUES ('1', '1', 'SCR', 'Scratch', 'SURF'), ('2', '2', 'DNT', 'Dent', 'SURF')", db))
                    reset.ExecuteNonQuery();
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
