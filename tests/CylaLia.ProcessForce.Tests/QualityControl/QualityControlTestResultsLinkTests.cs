// The QC test report's results screen (DORBEFEN_QCTR), opened from its selection screen's OK: the link
// arrow of a result's QC test number opens the QC test screen of that test (its menu entry, whose
// licence check the stand-in licence server refuses).
using System.Collections.Generic;
using System.Linq;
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
    /// One test that seeds a QC test with a batch line, adds the DORBEFEN_OQCT menu entry, opens
    /// the results screen from the selection screen and counts how often the link activates that
    /// entry.
    /// </summary>
    public class QualityControlTestResultsLinkTests
    {
        [Fact]
        public void TheTestNumbersLinkOpensTheQcTestScreen()
        {
            // Creates the database sbo_test_qualitycontrol_qctrlink with the QC test object; the
            // connection string below must name the same database, or the rows land elsewhere.
            FreshDatabase.Make("sbo_test_qualitycontrol_qctrlink", "QualityControl.QualityControlTest");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_qualitycontrol_qctrlink"))
            {
                db.Open();
                // One QC test (DocEntry 7, number 101) with one batch line gives the results
                // screen the row 0 whose link is followed below.
                using (var fill = new NpgsqlCommand(@"
                    INSERT INTO ""@DORBEFEN_OQCT"" (""DocEntry"", ""DocNum"", ""U_ItemCode"", ""U_ItemName"", ""U_TestProtocolNo"", ""U_Created"") VALUES (7, 101, 'A100', 'Flour', 'TP1', '2026-12-01');
                    INSERT INTO ""@DORBEFEN_QCT2"" (""DocEntry"", ""LineId"", ""U_Batch"") VALUES (7, 1, 'B1')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The menu entry is added by batch XML so that the link has an item to activate and
            // the MenuEvent handler below can see it.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_OQCT\" FatherUID=\"4352\" String=\"QC Test\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            int asked = 0;
            // Only before-action events of DORBEFEN_OQCT are counted; bubble stays true so the
            // event still reaches the add-on's own handlers.
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_OQCT")
                    asked++;
            };
            // Commands.Run is non-public, so it is fetched by reflection; it takes the
            // application, a command word and that command's arguments.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

            Gui.Form selection = FormDispatcher.Dispatch("DORBEFEN_QCTREP").LoadForm();
            run.Invoke(null, new object[] { application, "press", new List<string> { selection.UniqueID, "1" } });
            // Last picks the newest form of type DORBEFEN_QCTR, which is the one the press has
            // just opened.
            Gui.Form results = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_QCTR");
            // Follows the link arrow in column QCTno of row 0 in the grid dataView.
            run.Invoke(null, new object[] { application, "link", new List<string> { results.UniqueID, "dataView", "QCTno", "0" } });

            // Exactly one before-action event means the link activated the menu entry once.
            Assert.Equal(1, asked);
        }
    }
}
