using System.Collections.Generic;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick receipt screen (menu DORBEFEN_53): with the client's pickers display (menu 15883) ticked, Copy From the
    /// order's finished good opens the order list on the hidden box; the order picked there fills the receipt with its
    /// open quantity, which Add saves.
    /// </summary>
    public class PickReceiptCopyFromTests
    {
        [Fact]
        public void CopyFromAnOrdersFinishedGoodFillsTheReceiptThatAddSaves()
        {
            Company company = FreshDatabase.Make("sbo_test_pick_receiptcopyfrom", "PickReceipt", "Configuration", "ManufacturingOrder");
            ClientUser.Rows(company, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('FG24', 'Product'); " +
                "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W24', 'Receipts'); " +
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_ActualQty\", \"U_Warehouse\", \"U_Status\") VALUES (1, 1, 'FG24', 10, 4, 'W24', 'RL')");
            var user = new ClientUser();
            var messages = new List<string>();
            user.Application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            if (!user.Application.Menus.Item("15883").Checked) user.Do("menu", "15883");
            string form = user.Open("DORBEFEN_53");
            user.Do("set", form, "CpyFrom", "MOR_FG");
            user.Do("choose", form, "HidCFLBtn", "1");
            user.Do("press", form, "1");

            Assert.Equal(new[] { "smt_Success Operation completed successfully" }, messages);
            Assert.Equal("FG24 6 W24 HR", ClientUser.Rows(company, "SELECT \"U_ItemCode\", CAST(\"U_PlannedQty\" AS integer), \"U_DstWhsCode\", \"U_BaseRef\" FROM \"@DORBEFEN_PRE1\""));
        }
    }
}
