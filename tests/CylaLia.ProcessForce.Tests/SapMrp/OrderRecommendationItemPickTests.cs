// The add-on's order recommendation grid (form type DORBEFEN_OrdRec, matrix "3" over OrdRecDT): an item
// picked in a row's item code cell (list CFL_ItemCodes) gives the row the item's code, name, default
// revision and unit of measure group, and the screen goes to update mode.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.SapMrp
{
    /// <summary>
    /// Both tests load a small grid form from XML and pick an item into row 1's item code cell.
    /// They differ in the row type in column 8 (T or W) and in the list that column 7 uses.
    /// </summary>
    public class OrderRecommendationItemPickTests
    {
        /// <summary>
        /// Builds one editable matrix column of type 16, bound to the OrdRecDT column of the same
        /// uid. cfl is pasted into the tag as it stands, so it must start with a space.
        /// </summary>
        private static string Column(string uid, string cfl = "") =>
            "<column uid=\"" + uid + "\" type=\"16\" title=\"" + uid + "\" editable=\"1\"" + cfl +
            "><databind databound=\"1\" DataTable=\"OrdRecDT\" alias=\"" + uid + "\"/></column>";

        /// <summary>
        /// The data table has a DefUnitGrp column but the matrix does not, so the unit group can
        /// only be read from the data table. Both lists, CFL_ItemCodes and "3", are of object type
        /// 4, and column 7 uses CFL_ItemCodes with alias ItemCode.
        /// </summary>
        private static readonly string GridXml =
            "<Application><forms><action type=\"add\">" +
            "<form uid=\"ORDPICK\" FormType=\"DORBEFEN_OrdRec\" title=\"Order Recommendation\">" +
            "<datasources><DataTables><DataTable Uid=\"OrdRecDT\"><Columns>" +
            "<Column Uid=\"8\" Type=\"1\" MaxLength=\"1\"/><Column Uid=\"7\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"6\" Type=\"1\" MaxLength=\"100\"/>" +
            "<Column Uid=\"RevCodeCol\" Type=\"1\" MaxLength=\"50\"/><Column Uid=\"RevNameCol\" Type=\"1\" MaxLength=\"100\"/><Column Uid=\"DefUnitGrp\" Type=\"1\" MaxLength=\"11\"/>" +
            "</Columns></DataTable></DataTables></datasources>" +
            "<ChooseFromListCollection><action type=\"add\"><ChooseFromList UniqueID=\"CFL_ItemCodes\" ObjectType=\"4\" MultiSelection=\"0\"/>" +
            "<ChooseFromList UniqueID=\"3\" ObjectType=\"4\" MultiSelection=\"0\"/></action></ChooseFromListCollection>" +
            "<items><action type=\"add\">" +
            "<item uid=\"3\" type=\"127\" left=\"5\" top=\"10\" width=\"500\" height=\"100\"><specific><columns><action type=\"add\">" +
            Column("8") + Column("7", " ChooseFromListUID=\"CFL_ItemCodes\" ChooseFromListAlias=\"ItemCode\"") + Column("6") + Column("RevCodeCol") + Column("RevNameCol") +
            "</action></columns></specific></item>" +
            "</action></items></form></action></forms></Application>";

        [Fact]
        public void AnItemPickedInARowGivesItItsNameDefaultRevisionAndUnitGroup()
        {
            Company company = FreshDatabase.Make("sbo_test_sapmrp_itempick", "ItemDetails");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                // OR-ITEM has unit group 3, and its details list revisions R1 (First, not default)
                // and R2 (Second, default Y), so the pick must bring R2 and Second.
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"UgpEntry\") VALUES ('OR-ITEM', 'Recommended item', 3)");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('1', '1', 'OR-ITEM')");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_ParentItemCode\", \"U_Description\", \"U_Default\") " +
                    "VALUES ('1', 1, 'R1', 'OR-ITEM', 'First', 'N'), ('1', 2, 'R2', 'OR-ITEM', 'Second', 'Y')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                string xml = GridXml;
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("ORDPICK");
                Gui.DataTable data = form.DataSources.DataTables.Item("OrdRecDT");
                // One data row of type T is added; LoadFromDataSourceEx copies it into the matrix
                // so that matrix row 1 exists for the pick.
                data.Rows.Add(1);
                data.SetValue("8", 0, "T");
                ((Gui.Matrix)form.Items.Item("3").Specific).LoadFromDataSourceEx();

                // The choose command names form ORDPICK, matrix 3, column 7, matrix row 1
                // (1-based) and the picked code. The results are read at data table row 0.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { "ORDPICK", "3", "7", "1", "OR-ITEM" } });

                Assert.Equal("OR-ITEM", data.GetValue("7", 0));
                Assert.Equal("Recommended item", data.GetValue("6", 0));
                Assert.Equal("R2", data.GetValue("RevCodeCol", 0));
                Assert.Equal("Second", data.GetValue("RevNameCol", 0));
                Assert.Equal("3", data.GetValue("DefUnitGrp", 0));
                // Besides filling the row, the pick must move the form to update mode.
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            }
            finally
            {
                company.Disconnect();
            }
        }

        [Fact]
        public void AnItemPickedInAProductionRowGivesItTheItemsUnitGroup()
        {
            Company company = FreshDatabase.Make("sbo_test_sapmrp_itempickw", "BillOfMaterials", "ItemDetails");
            try
            {
                // The bills of materials part is set up too. OR-FG has unit group 3 and a bill B1
                // with revision R1.
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"UgpEntry\") VALUES ('OR-FG', 'Made item', 3)");
                rs.DoQuery("INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'OR-FG', 'R1')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();

                // The production row's item column lists the bills' items (list "3"); the row held another item's group.
                string xml = GridXml.Replace("ChooseFromListUID=\"CFL_ItemCodes\"", "ChooseFromListUID=\"3\"").Replace("uid=\"ORDPICK\"", "uid=\"ORDPICKW\"");
                // The replaced form uid ORDPICKW keeps this form apart from the first test's
                // ORDPICK.
                application.LoadBatchActions(ref xml);
                Gui.Form form = application.Forms.Item("ORDPICKW");
                Gui.DataTable data = form.DataSources.DataTables.Item("OrdRecDT");
                data.Rows.Add(1);
                // The row has type W and is given unit group 1 beforehand, so the expected 3 after
                // the pick can only come from OR-FG's UgpEntry.
                data.SetValue("8", 0, "W");
                data.SetValue("DefUnitGrp", 0, "1");
                ((Gui.Matrix)form.Items.Item("3").Specific).LoadFromDataSourceEx();

                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                    .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "choose", new List<string> { "ORDPICKW", "3", "7", "1", "OR-FG" } });

                Assert.Equal("OR-FG", data.GetValue("7", 0));
                Assert.Equal("3", data.GetValue("DefUnitGrp", 0));
                // This test closes its form before disconnecting.
                form.Close();
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
