// The QC test screen's item property lines (QctIPrMtx): the property list on the line's property
// column (CFL_ItemPropsItemPropertyCode, the item properties) makes the property picked the line's,
// gives the line its sequence and the general settings' default test status of a new property line.
using System.Collections.Generic;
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
    /// The test saves a header, adds an empty property line to it in SQL, reloads it, and then
    /// picks a property on that line.
    /// </summary>
    public class QualityControlTestItemPropertyPickTests
    {
        /// <summary>
        /// The database name must match the one created below, because Sql works on this connection
        /// string alone.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_iprpick";

        /// <summary>
        /// Each statement opens its own connection, runs with no result, and disposes the
        /// connection before returning.
        /// </summary>
        private static void Sql(string sql)
        {
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var command = new NpgsqlCommand(sql, db))
                    command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void APickedItemPropertyBecomesTheLinesProperty()
        {
            FreshDatabase.Make("sbo_test_qualitycontrol_iprpick", "QualityControl.QualityControlTest", "ItemProperty", "Configuration");
            // The default property test status is set to T in every configuration row, so the line
            // picked below must take "T".
            Sql(@"UPDATE ""@DORBEFEN_CONFIG"" SET ""U_DefaultPropertyTestStatus"" = 'T'");
            // The property row is picked by its Code '3', while the line must store its U_PrpCode,
            // VISC.
            Sql(@"INSERT INTO ""@DORBEFEN_OIPR"" (""Code"", ""Name"", ""U_PrpCode"", ""U_PrpName"", ""U_UoM"", ""CreateDate"") VALUES ('3', '3', 'VISC', 'Viscosity', 'cP', '2026-03-05')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            var application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_OQCT").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Props 1";
            form.Items.Item("1").Click();
            // The inserted line holds only its keys; the pick below has to fill in the property,
            // the sequence and the pass/fail.
            Sql(@"INSERT INTO ""@DORBEFEN_QCT8"" (""DocEntry"", ""LineId"") SELECT ""DocEntry"", 1 FROM ""@DORBEFEN_OQCT""");
            // Setting the same remark again and clicking again brings the saved test back onto the
            // form, so the matrix holds the inserted row for the pick.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("RmkTbx").Specific).Value = "Props 1";
            form.Items.Item("1").Click();

            // The pick targets matrix QctIPrMtx, column iprCodCol, row "1", and chooses the list
            // entry with key "3".
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "QctIPrMtx", "iprCodCol", "1", "3" } });

            // Row 1 of the matrix is read from row 0 of the line data source.
            var line = form.DataSources.DBDataSources.Item("@DORBEFEN_QCT8");
            Assert.Equal("VISC", line.GetValue("U_PrpCode", 0).Trim());
            // The only line gets sequence 10.
            Assert.Equal("10", line.GetValue("U_Sequence", 0).Trim());
            Assert.Equal("T", line.GetValue("U_PassFail", 0).Trim());
            // After the pick the form is in update mode, so the picked values are still unsaved
            // changes.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
        }
    }
}
