// The bill of materials screen (menu DORBEFEN_2, form DORBEFEN_OBOMCode) on a database of its own: a right click
// on a component line offers the matrix's add-row and delete-row entries (its context menu initializer keeps the
// clicked row in the form's SelRow user data source before it builds the menu), and the add entry picked from the
// menu inserts a line above the clicked one (the last line, the empty one to enter, takes none); its Edit Substitutes
// entry adds the line's revision to the component's substitute record, beside the record's own, with the bill's
// configuration tied to it.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsRowContextMenuTests
    {
        [Fact]
        public void ARightClickOnAComponentLineOffersAddAndDeleteRowAndItsAddInsertsALine()
        {
            FreshDatabase.Make("sbo_test_bom_rowmenu", "BillOfMaterials");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM1");
            lines.InsertRecord(0);
            lines.SetValue("U_ItemCode", 0, "FLOUR");
            ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();

            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            System.Action<string[]> user = words => run.Invoke(null, new object[] { application, words[0], new List<string>(words).GetRange(1, words.Length - 1) });
            var items = (Gui.Matrix)form.Items.Item("Items").Specific;

            // The menu stays up for the pick; the user's next action (Data > Add Row, an empty line to enter) closes it.
            user(new[] { "rclick", form.UniqueID, "Items", "col_1", "1" });
            Assert.True(form.Menu.Exists("DORBEFEN_OBOMCode|Items|add") && form.Menu.Exists("DORBEFEN_OBOMCode|Items|del"));
            user(new[] { "menu", "1292", form.UniqueID });
            Assert.False(form.Menu.Exists("DORBEFEN_OBOMCode|Items|add"));
            Assert.Equal(2, items.RowCount);

            // The add entry picked on the component line inserts a line above it.
            user(new[] { "rclick", form.UniqueID, "Items", "col_1", "1" });
            user(new[] { "menu", "DORBEFEN_OBOMCode|Items|add", form.UniqueID });
            Assert.Equal(3, items.RowCount);
            Assert.Equal("FLOUR", ((Gui.EditText)items.Columns.Item("col_1").Cells.Item(2).Specific).Value.Trim());
            Assert.Equal("1", form.DataSources.UserDataSources.Item("SelRow").Value.Trim());
        }

        [Fact]
        public void EditSubstitutesAddsTheLinesRevisionBesideTheRecordsOwn()
        {
            SAPbobsCOM.Company company = FreshDatabase.Make("sbo_test_bom_subedit", "BillOfMaterials", "Substitute");
            try
            {
                ClientUser.Rows(company, @"INSERT INTO ""@DORBEFEN_OBOM"" (""Code"", ""Name"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('B1', 'B1', 'CAKE', 'R1', 1);
                    INSERT INTO ""@DORBEFEN_BOM1"" (""Code"", ""LineId"", ""U_LineNum"", ""U_Sequence"", ""U_ItemCode"", ""U_Revision"", ""U_Quantity"") VALUES ('B1', 1, 1, 10, 'FLOUR', 'R2', 1);
                    INSERT INTO ""@DORBEFEN_OSIT"" (""Code"", ""Name"") VALUES ('FLOUR', 'FLOUR');
                    INSERT INTO ""@DORBEFEN_SIT1"" (""Code"", ""LineId"", ""U_Revision"", ""U_SItemCode"", ""U_Ratio"") VALUES ('FLOUR', 1, 'R1', 'RYE', 1)");
                var user = new ClientUser();
                string form = user.Open("DORBEFEN_2");
                user.Do("menu", "1281");
                user.Do("set", form, "7", "CAKE");
                user.Do("press", form, "1");
                user.Do("rclick", form, "Items", "col_1", "1");
                user.Do("menu", "DORBEFEN_BomSubMenu", form);

                Assert.Equal("1 R1 - | 2 R2 CAKE", ClientUser.Rows(company, @"SELECT T1.""LineId"", T1.""U_Revision"", COALESCE(T2.""U_BomCode"", '-') FROM ""@DORBEFEN_SIT1"" T1
                    LEFT JOIN ""@DORBEFEN_SIT2"" T2 ON T2.""Code"" = T1.""Code"" AND T2.""U_ParentLineNo"" = CAST(T1.""LineId"" AS VARCHAR(20)) ORDER BY T1.""LineId"""));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
