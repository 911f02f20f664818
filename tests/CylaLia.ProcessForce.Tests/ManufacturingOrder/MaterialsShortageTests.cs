/*
 * Seeds item and warehouse stock in the shared API database, builds a manufacturing order in
 * memory with a stocked line and a service line, and loads the shortage form from its XML. It then
 * passes the order to the form class through static fields and runs its initializer. Last it
 * checks the single grid row and that Ok closes the form. Stock rows and the order must exist
 * before InitializeForm, since the grid values asserted come from them.
 */
using System;
using System.IO;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using static CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// The materials shortage screen (form initializer of DORBEFEN_MORMS), opened behind the licence
    /// check from its shipped form XML for the order the order's menu hands it: each inventory item
    /// line with its quantity still to issue and the stock of its warehouse and of all warehouses; its OK closes it.
    /// </summary>
    public class MaterialsShortageTests
    {
        [Fact]
        public void EachInventoryItemLineShowsItsStockAndShortage()
        {
            // The deletes clear any earlier rows for the two item codes, so the inserts below
            // leave exactly one item row each and the warehouse rows listed.
            ApiDatabase.Prepare();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_api"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"
                    DELETE FROM ""OITW"" WHERE ""ItemCode"" IN ('MSH-A', 'MSH-S');
                    DELETE FROM ""OITM"" WHERE ""ItemCode"" IN ('MSH-A', 'MSH-S');
                    INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""InvntItem"", ""LeadTime"") VALUES ('MSH-A', 'Flour', 'Y', 4), ('MSH-S', 'Service', 'N', 0);
                    INSERT INTO ""OITW"" (""ItemCode"", ""WhsCode"", ""OnHand"", ""IsCommited"", ""OnOrder"")
                        VALUES ('MSH-A', 'W1', 3, 5, 1), ('MSH-A', 'W2', 20, 2, 4)", db))
                    fill.ExecuteNonQuery();
            }

            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.Items.U_LineNum = 1;
            order.Items.U_ItemCode = "MSH-A";
            order.Items.U_WhsCode = "W1";
            order.Items.U_Result = 10;
            order.Items.U_ActualQty = 2;
            order.Items.Add();
            order.Items.U_LineNum = 2;
            order.Items.U_ItemCode = "MSH-S";
            order.Items.U_WhsCode = "W1";
            order.Items.U_Result = 1;

            var api = new SAPbouiCOM.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            // The XML is read from the test's output directory and loaded through
            // LoadBatchActions; the new form is then taken as the last open form whose TypeEx is
            // DORBEFEN_MORMS.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/MaterialsShortage/MaterialsShortage.xml"));
            ConnectionHolder.Application.LoadBatchActions(ref xml);
            SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.Cast<SAPbouiCOM.Form>().Last(f => f.TypeEx == "DORBEFEN_MORMS");

            // The form class is loaded by name, and its static fields ItemCode and udo are set
            // before the instance is created and initialized.
            Type formType = System.Reflection.Assembly.Load("CylaLia.ProcessForce.UI")
                .GetType("CylaLia.ProcessForce.UI.Forms.Custom.MaterialsShortage.MaterialsShortageForm");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            formType.GetField("ItemCode").SetValue(null, "MOR-X");
            formType.GetField("udo").SetValue(null, order);
            var screen = (CylaLia.Core.UI.Forms.AbstractFormInitializer)Activator.CreateInstance(formType, ConnectionHolder.Application);
            screen.InitializeForm(form);

            SAPbouiCOM.DataTable data = ((SAPbouiCOM.Grid)form.Items.Item("matShort").Specific).DataTable;
            // Only MSH-A gets a row; the service line yields none.
            Assert.Equal(1, data.Rows.Count);
            // W1 figures: available −1 = 3 on hand − 5 committed + 1 ordered. Over W1 and W2:
            // stock 23 = 3 + 20, committed 7 = 5 + 2, ordered 5 = 1 + 4, available 21 = 23 − 7 +
            // 5. Lead 4 comes from the item row.
            Assert.Equal("MSH-A Flour W1 to issue 8 stock 3 committed 5 ordered 1 available -1 shortage -7 | all stock 23 committed 7 ordered 5 available 21 shortage 0 | lead 4",
                $"{data.GetValue("ItemCode", 0)} {data.GetValue("ItemName", 0)} {data.GetValue("Whs", 0)} to issue {data.GetValue("QtyToIssue", 0)} " +
                $"stock {data.GetValue("InStock", 0)} committed {data.GetValue("Commited", 0)} ordered {data.GetValue("Ordered", 0)} " +
                $"available {data.GetValue("Available", 0)} shortage {data.GetValue("Shortage", 0)} | all stock {data.GetValue("TotInStock", 0)} " +
                $"committed {data.GetValue("TotCommited", 0)} ordered {data.GetValue("AOrdered", 0)} available {data.GetValue("TotAvail", 0)} " +
                $"shortage {data.GetValue("TotShort", 0)} | lead {data.GetValue("Lead Time", 0)}");
            Assert.True(form.Visible);

            // The handlers close the screen on its Ok (and Cancel, the same branch); its OK had the client's UID 1.
            form.Items.Item("Ok").Click();
            // The form's UID is no longer among the open forms once Ok is clicked.
            Assert.DoesNotContain(ConnectionHolder.Application.Forms.Cast<SAPbouiCOM.Form>(), f => f.UniqueID == form.UniqueID);
        }
    }
}
