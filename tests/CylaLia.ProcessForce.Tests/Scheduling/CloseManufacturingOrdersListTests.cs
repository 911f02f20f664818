using System;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The close manufacturing orders screen (DORBEFEN_MORC) opened from its selection criteria's OK,
    /// behind the licence check, on a database of its own with 001's order and resource tables: it
    /// lists the orders of the statuses chosen (the finished one, not the released one), and the
    /// finished order ticked to close there is closed on OK.
    /// </summary>
    public class CloseManufacturingOrdersListTests
    {
        [Fact]
        public void TheFinishedOrdersChosenAreListedAndClosed()
        {
            FreshDatabase.Make("sbo_test_sched2_morc", "ManufacturingOrder", "Resources");
            int finished = AddOrder("MORC-F", ManufacturingOrderStatus.Finished);
            AddOrder("MORC-R", ManufacturingOrderStatus.Released);

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form criteria = FormDispatcher.Dispatch("DORBEFEN_MORCSC").LoadForm();
            criteria.DataSources.UserDataSources.Item("finished").ValueEx = "Y";
            criteria.Items.Item("ok").Click();

            Gui.Form form = application.Forms.Cast<Gui.Form>().Last(f => f.TypeEx == "DORBEFEN_MORC");
            Gui.DataTable orders = form.DataSources.DataTables.Item("morDT");
            Assert.Equal(new[] { "MORC-F FI Y" }, Enumerable.Range(0, orders.Rows.Count)
                .Select(i => $"{orders.GetValue("U_ItemCode", i)} {orders.GetValue("U_Status", i)} {orders.GetValue("Finish", i)}").ToArray());

            orders.SetValue("U_CloseDate", 0, new DateTime(2026, 12, 11));
            Type actions = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.UserActions");
            actions.GetMethod("SetCell", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { form, form.Items.Item("morOrdrs"), "Close", 0, "Y" });
            form.Items.Item("1").Click();

            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_sched2_morc"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT ""U_Status"", ""U_CloseDate"" FROM ""@DORBEFEN_OMOR"" WHERE ""DocEntry"" = @entry", db))
                {
                    read.Parameters.AddWithValue("entry", finished);
                    using (var row = read.ExecuteReader())
                    {
                        Assert.True(row.Read());
                        Assert.Equal("CL", row.GetString(0));
                        Assert.Equal(new DateTime(2026, 12, 11), row.GetDateTime(1));
                    }
                }
            }
        }

        private static int AddOrder(string itemCode, ManufacturingOrderStatus status)
        {
            var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
            order.U_ItemCode = itemCode;
            order.U_Quantity = 5;
            order.U_Status = status;
            Assert.Equal(0, order.Add());
            return order.DocEntry;
        }
    }
}
