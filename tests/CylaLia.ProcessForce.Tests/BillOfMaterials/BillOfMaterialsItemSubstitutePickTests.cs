/*
 * Builds a fresh company database with items, a saved bill and substitute records, starts the UI
 * add-on against it and opens the bill of materials screen. It then sends a choose-from-list pick
 * of CAKE to the first component row and checks that the row's data source holds the item. The
 * theory runs twice, once with an empty bill code and once with the saved bill B1.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Database.Actions;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    /// <summary>
    /// The bill of materials screen behind the licence check: an item picked in an item row (CFL_ItmI on col_1) of a new
    /// and of a saved bill lands in the row, the screen reading the item's and the bill's substitutes through their views.
    /// </summary>
    public class BillOfMaterialsItemSubstitutePickTests
    {
        [Theory]
        [InlineData("new", "")]
        [InlineData("saved", "B1")]
        public void AnItemWithSubstitutesPickedInARowIsTheRowsItem(string job, string bomCode)
        {
            // Each case gets its own database, named after the job, so the rows inserted here
            // never meet the other case's.
            var company = FreshDatabase.Make("sbo_test_billofmaterials_" + job, "BillOfMaterials", "Substitute", "ItemDetails");
            try
            {
                // The substitute views are created before anything reads them, ahead of the
                // inserts and of the form.
                new CreateSubstituteIndicatorViews().Run();
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // CAKE has BUN as its substitute in SIT1 and is tied to bill item FG, revision R1,
                // in SIT2, which matches the saved bill B1, so the pick meets an item that does
                // have substitutes.
                rs.DoQuery(@"INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"") VALUES ('CAKE', 'Cake'), ('BUN', 'Bun');
                    INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"") VALUES ('B1', 'B1', 'FG', 'R1');
                    INSERT INTO ""@DORBEFEN_OSIT"" (""Code"", ""Name"") VALUES ('CAKE', 'CAKE');
                    INSERT INTO ""@DORBEFEN_SIT1"" (""Code"", ""LineId"", ""U_Revision"", ""U_SItemCode"") VALUES ('CAKE', 1, '', 'BUN');
                    INSERT INTO ""@DORBEFEN_SIT2"" (""Code"", ""LineId"", ""U_ParentRevCode"", ""U_BomCode"", ""U_BomRevCode"") VALUES ('CAKE', 1, '', 'FG', 'R1')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                var application = api.GetApplication();
                ConnectionHolder.Application = application;
                // The UI assembly is loaded before the two registrations, so its handlers are in
                // the process when they run.
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
                var header = form.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
                // If the form has no header record, one is inserted so that SetValue on record 0
                // has a row to write; the code is empty for the new case and B1 for the saved one.
                if (header.Size == 0)
                    header.InsertRecord(0);
                header.SetValue("Code", 0, bomCode);
                var lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
                // One empty component line is inserted and loaded into the Items matrix, which
                // gives the pick its row 1.
                lines.InsertRecord(0);
                ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();

                // The UI library's internal static Commands.Run is reached by reflection; the
                // choose command takes the form, item, column, row "1" and the chosen value.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "Items", "col_1", "1", "CAKE" } });

                // The pick is checked in the data source, not in the matrix cell.
                Assert.Equal("CAKE", lines.GetValue("U_ItemCode", 0).Trim());
            }
            finally
            {
                // Disconnect sits in finally, so a failed assertion still releases the company.
                company.Disconnect();
            }
        }
    }
}
