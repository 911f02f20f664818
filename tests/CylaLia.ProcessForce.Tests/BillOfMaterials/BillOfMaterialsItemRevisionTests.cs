// The bill of materials screen (menu DORBEFEN_2) on a database of its own: choosing the bill's item lists its
// revisions in the revision combo box (13), the quantity's validation works out the total quantity at the yield a new
// bill starts with (its user field's default, 100), and the bill is added with the revision picked and two component
// lines entered through the right-click add and Data > Add Row, each with its item picked and its quantity typed.
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.BillOfMaterials
{
    public class BillOfMaterialsItemRevisionTests
    {
        [Fact]
        public void ChoosingTheItemListsItsRevisionsAndTheBillIsAddedWithThePickedOneAndItsLines()
        {
            Company company = FreshDatabase.Make("sbo_test_bom_itemrevisions", "BillOfMaterials", "ItemDetails");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('CAKE', 'Cake'), ('FLOUR', 'Flour'), ('SUGAR', 'Sugar'); " +
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('CAKE', 'CAKE', 'CAKE'); " +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\") VALUES ('CAKE', 1, 'R1', 'First'), ('CAKE', 2, 'R2', 'Second')");
            var user = new ClientUser();
            Gui.Application application = user.Application;
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_2").LoadForm();
            void Do(params string[] action) => user.Do(action);

            Do("choose", form.UniqueID, "7", "CAKE");
            var revisions = ((Gui.ComboBox)form.Items.Item("13").Specific).ValidValues;
            Assert.Equal(2, revisions.Count);
            Assert.Equal("R2 Second", revisions.Item(1).Value + " " + revisions.Item(1).Description);
            Do("set", form.UniqueID, "13", "R2");
            Do("set", form.UniqueID, "Quantity", "4");
            Assert.Equal("4", form.DataSources.UserDataSources.Item("TotalQty").Value);
            Do("rclick", form.UniqueID, "Items");
            Do("menu", "DORBEFEN_OBOMCode|Items|add", form.UniqueID);
            Do("choose", form.UniqueID, "Items", "col_1", "1", "FLOUR");
            Do("cell", form.UniqueID, "Items", "Qty", "1", "3");
            Do("rclick", form.UniqueID, "Items", "col_1", "1");
            Do("menu", "1292", form.UniqueID);
            Do("choose", form.UniqueID, "Items", "col_1", "2", "SUGAR");
            Do("cell", form.UniqueID, "Items", "Qty", "2", "5");
            Do("press", form.UniqueID, "1");

            rs.DoQuery("SELECT h.\"U_ItemCode\" || ' ' || h.\"U_Revision\" || ': ' || STRING_AGG(l.\"U_ItemCode\" || ' ' || CAST(l.\"U_Quantity\" AS INTEGER), ', ' ORDER BY l.\"LineId\") " +
                "FROM \"@DORBEFEN_OBOM\" h JOIN \"@DORBEFEN_BOM1\" l ON l.\"Code\" = h.\"Code\" GROUP BY h.\"U_ItemCode\", h.\"U_Revision\"");
            Assert.Equal("CAKE R2: FLOUR 3, SUGAR 5", rs.Fields.Item(0).Value);
            company.Disconnect();
        }
    }
}
