// The item details question dialog's OK (QF_BTN): the revision picked in its combo goes onto the lines of the item
// shown on the item details screen, in the bills of materials and in the manufacturing orders not finished or closed.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    public class ItemDetailsQuestionRevisionUpdateTests
    {
        [Fact]
        public void OkPutsThePickedRevisionOnTheItemsLinesOfBillsAndOpenOrders()
        {
            // Makes the database with bill of materials, item details and manufacturing order
            // tables. The finally block disconnects the returned company even when an assertion
            // fails.
            Company company = FreshDatabase.Make("sbo_test_itemdetails_idq", "BillOfMaterials", "ItemDetails", "ManufacturingOrder");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                rs.DoQuery(
                    "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 'B1', 'Q-FG', 'R1'); " +
                    "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\") VALUES ('B1', 1, 'Q-PART', 'R1'), ('B1', 2, 'Q-OTHER', 'R1'); " +
                    "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Status\") VALUES (1, 1, 'Q-FG', 'RL'), (2, 2, 'Q-FG', 'CL'); " +
                    "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_ItemCode\", \"U_Revision\") VALUES (1, 1, 'Q-PART', 'R1'), (2, 1, 'Q-PART', 'R1')");
                var api = new Gui.SboGuiApi();
                api.Connect("0");
                Gui.Application application = api.GetApplication();
                ConnectionHolder.Application = application;
                Assembly.Load("CylaLia.ProcessForce.UI");
                EventRegisterHelper.Register();
                ItemEventRegister.RegisterAllEvents();
                // The UI library's non-public Commands.Run, found by reflection, plays the press
                // on the dialog's OK button below.
                MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);

                // The dialog reads the first open item details screen: none of another test stays before this one.
                foreach (Gui.Form open in application.Forms.Cast<Gui.Form>().Where(f => f.TypeEx == "DORBEFEN_ItemDetails").ToList())
                    open.Close();
                // The details screen is opened from its menu, and its header data source gets item
                // Q-PART directly. The dialog then opens from menu entry 1 and works on that item.
                Gui.Form details = FormDispatcher.Dispatch("DORBEFEN_1").LoadForm();
                details.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").SetValue("U_ItemCode", 0, "Q-PART");
                Gui.Form dialog = FormDispatcher.Dispatch("1").LoadForm();
                Gui.ComboBox revisions = (Gui.ComboBox)dialog.Items.Item("QF_CBX").Specific;
                // Adds R2 to the combo's valid values and selects it by value; this is the
                // revision the OK press writes.
                revisions.ValidValues.Add("R2", "Second");
                revisions.Select("R2", Gui.BoSearchKey.psk_ByValue);
                run.Invoke(null, new object[] { application, "press", new List<string> { dialog.UniqueID, "QF_BTN" } });

                rs.DoQuery("SELECT \"U_ItemCode\", \"U_Revision\" FROM \"@DORBEFEN_BOM1\" ORDER BY \"LineId\"");
                Assert.Equal("R2", rs.Fields.Item(1).Value);
                rs.MoveNext();
                Assert.Equal("R1", rs.Fields.Item(1).Value);
                // In MOR3, the line of order 1 (status RL) becomes R2, and the line of order 2
                // (status CL) keeps R1.
                rs.DoQuery("SELECT \"U_Revision\" FROM \"@DORBEFEN_MOR3\" ORDER BY \"DocEntry\"");
                Assert.Equal("R2", rs.Fields.Item(0).Value);
                rs.MoveNext();
                Assert.Equal("R1", rs.Fields.Item(0).Value);
                // Closing the details screen leaves none open for a later dialog to read.
                details.Close();
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
