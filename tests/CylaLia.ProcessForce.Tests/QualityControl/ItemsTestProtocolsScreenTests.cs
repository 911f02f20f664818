// The items test protocols screen (form type DORBEFEN_ItmsTestPrtls, its form XML): with an item
// chosen, ticking a transaction's check box lists in the grid the item's test protocols that apply
// to that transaction (the screen's item handler refills it through the form's query).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tests.API;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.QualityControl
{
    /// <summary>
    /// Loads the items test protocols form from its XML under a new unique ID, sets the item, ticks
    /// the complaints box and checks the grid's data table.
    /// </summary>
    public class ItemsTestProtocolsScreenTests
    {
        [Fact]
        public void TickingTheComplaintsBoxListsTheItemsProtocolsForComplaints()
        {
            // The returned Company is not kept; the rows are written over a direct Npgsql
            // connection.
            FreshDatabase.Make("sbo_test_qc_itmprtl", "QualityControl.TestProtocol");
            // Eight hex digits from a new GUID ("N" format has no hyphens) are added to every
            // code, every item and the form's unique ID for this run.
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_qc_itmprtl"))
            {
                db.Open();
                // Three protocols: A is for the chosen item and complaints, B is for that item but
                // not complaints, and C is for complaints but another item. Only A should be
                // listed.
                foreach (var (code, item, complaints) in new[] { ("A", "I" + id, "Y"), ("B", "I" + id, "N"), ("C", "X" + id, "Y") })
                    using (var insert = new NpgsqlCommand(@"INSERT INTO ""@DORBEFEN_OTCL"" (""Code"", ""Name"", ""U_ItemCode"", ""U_TestPrclCode"", ""U_TestPrclName"", ""U_TrsCpl"") VALUES (@c, @c, @i, @c, @n, @t)", db))
                    {
                        // The same parameter c fills Code, Name and U_TestPrclCode.
                        insert.Parameters.AddWithValue("c", code + id);
                        insert.Parameters.AddWithValue("i", item);
                        insert.Parameters.AddWithValue("n", "Protocol " + code);
                        insert.Parameters.AddWithValue("t", complaints);
                        insert.ExecuteNonQuery();
                    }
            }

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Reads the form XML from the test output folder and swaps its uid, so
            // LoadBatchActions creates a form with the known ID ITP plus the run's suffix.
            string xml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI/Forms/Custom/QualityControl/ItemsTestProtocols/DORBEFEN_ItemsTestProtocolsForm.xml"))
                .Replace("uid=\"DORBEFEN_ItmsTestPrtls\"", "uid=\"ITP" + id + "\"");
            application.LoadBatchActions(ref xml);
            Gui.Form form = application.Forms.Item("ITP" + id);
            // The item is set before the box is ticked, so the refill has an item to filter by.
            form.DataSources.UserDataSources.Item("ItmCodeDsc").ValueEx = "I" + id;

            // The user ticks the complaints box ("set <form> trsCplChk Y").
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, "set", new List<string> { form.UniqueID, "trsCplChk", "Y" } });

            Gui.DataTable listed = form.DataSources.DataTables.Item("TestProtocolsDataTable");
            // A single row, protocol A with its name, shows that both the item and the complaints
            // flag were applied.
            Assert.Equal(1, listed.Rows.Count);
            Assert.Equal("A" + id, listed.GetValue("U_TestPrclCode", 0));
            Assert.Equal("Protocol A", listed.GetValue("U_TestPrclName", 0));
        }
    }
}
