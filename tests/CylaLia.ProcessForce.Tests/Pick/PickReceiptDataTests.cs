/*
 * Drives the pick receipt screen through its item and data handlers in two tests, each on a
 * database of its own. The first saves a receipt that picks 1, raises the picked quantity to 5 on
 * the screen and answers No to the question the update asks. It then checks the status bar
 * warning, that the form is still in update mode, and that the stored quantity is unchanged. The
 * second runs Copy From of a whole manufacturing order and reads the lines it puts into the form's
 * @DORBEFEN_PRE1 data source. Start connects the client and registers events in the order the UI
 * needs, and it collects status bar messages into the caller's list.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The pick receipt screen (menu DORBEFEN_53) with its item handler (PickReceiptEventHandler) and data
    /// handler (PickReceiptDataEventHandler) (adding from the screen: PickReceiptScreenTests): an
    /// update that would take an item's stock above its warehouse maximum asks first; answered No, the
    /// update is refused with the limit's warning; Copy From of all a manufacturing order's outputs fills the
    /// receipt with the order's product and co-product (their open quantities).
    /// </summary>
    public class PickReceiptDataTests
    {
        /// <summary>
        /// Runs one statement on a new connection to the given database and disposes the connection
        /// afterwards.
        /// </summary>
        static void Sql(string database, string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Like Sql, but returns the first column of the first row. Npgsql hands back a numeric
        /// column as a decimal, which is why the caller compares against 1m.
        /// </summary>
        static object Scalar(string database, string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// The application is put into the holder before the UI assembly is loaded and its events
        /// are registered. After that, every status bar message is added to messages as its type, a
        /// space and then its text.
        /// </summary>
        static Gui.Application Start(List<string> messages)
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);
            return application;
        }

        [Fact]
        public void AnUpdateAboveTheWarehouseMaximumIsRefusedWhenTheUserAnswersNo()
        {
            const string db = "sbo_test_pick_limit";
            FreshDatabase.Make(db, "PickReceipt", "Configuration");
            Sql(db, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('PRN24', 'Plain item')");
            Sql(db, "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W24', 'Receipts')");
            // OnHand 8 against MaxStock 10 leaves room for only 2 more. The limit is therefore
            // exceeded by receiving 5 (8 + 5 = 13 > 10), while the picked quantity of 1 that Add
            // saves stays within it (8 + 1 = 9).
            Sql(db, "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\", \"MaxStock\") VALUES ('PRN24', 'W24', 8, 10)");
            var messages = new List<string>();
            Gui.Application application = Start(messages);

            var receipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
            receipt.RequiredItems.Add();
            receipt.RequiredItems.U_ItemCode = "PRN24";
            receipt.RequiredItems.U_DstWhsCode = "W24";
            receipt.RequiredItems.U_PlannedQty = 5;
            // The receipt is saved with a picked quantity of 1, so a refused update can be
            // recognised by that value still being in the database.
            receipt.RequiredItems.U_PickedQty = 1;
            Assert.True(receipt.Add() == 0, receipt.ErrorDescription);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("porDNmBox").Specific).Value = receipt.DocNum.ToString();
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);

            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Typing 5 into the picked quantity cell of row 1 moves the form to update mode, which
            // the next assertion checks. That 5 is the received quantity the warning later quotes.
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "preRqIMtx", "rqIPiQCol", "1", "5" } });
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            // The user's answer to the question the update asks, typed ahead: 3 = No.
            var answers = (Queue<int>)typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetField("answers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // The answer is queued before the click, because the question comes up during the
            // update that the click starts.
            answers.Enqueue(3);
            form.Items.Item("1").Click();

            // The warning carries the numbers from the check worked through above: stock 8,
            // received 5, maximum 10.
            Assert.Contains(messages, m => m.Contains("Item PRN24, warehouse W24: the stock 8 and the received 5 exceed the maximum stock 10."));
            // A refused update keeps the form in update mode, so the user's change is kept for
            // another try.
            Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
            // The stored picked quantity is still the 1 from Add, so nothing was written.
            Assert.Equal(1m, Scalar(db, "SELECT \"U_PickedQty\" FROM \"@DORBEFEN_PRE1\" WHERE \"U_ItemCode\" = 'PRN24'"));
        }
        [Fact]
        public void CopyFromAnOrderFillsTheReceiptWithItsProductAndCoProduct()
        {
            const string db = "sbo_test_pick_copy";
            FreshDatabase.Make(db, "PickReceipt", "Configuration", "ManufacturingOrder");
            Sql(db, "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('FG24', 'Product'), ('CP24', 'Co-product')");
            Sql(db, "INSERT INTO \"OWHS\" (\"WhsCode\", \"WhsName\") VALUES ('W24', 'Receipts')");
            // Order 1 is for 10 of FG24, of which 4 is already done, so 6 of it is still open.
            Sql(db, "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Quantity\", \"U_ActualQty\", \"U_Warehouse\", \"U_Status\") VALUES (1, 1, 'FG24', 10, 4, 'W24', 'RL')");
            // A co-product line planned at 3 with nothing produced yet leaves all 3 open.
            Sql(db, "INSERT INTO \"@DORBEFEN_MOR1\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_PlannedQty\", \"U_ActualQty\", \"U_WhsCode\") VALUES (1, 1, 1, 'CP24', 3, 0, 'W24')");
            var messages = new List<string>();
            Gui.Application application = Start(messages);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_53").LoadForm();
            // A different menu from the one the first test uses. The Copy From below runs on a
            // form that holds no saved receipt.
            application.ActivateMenuItem("1282");
            // Copy From "all of the order" chosen (the combo keeps the choice here), then the order picked in its list.
            form.DataSources.UserDataSources.Item("CpyFrmTp").Value = "MOR_ALL";
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Choosing entry 1 in the hidden list's button picks the seeded order; with the
            // MOR_ALL choice it copies every output of that order.
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "HidCFLBtn", "1" } });

            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item("@DORBEFEN_PRE1");
            Assert.Equal("FG24", lines.GetValue("U_ItemCode", 0).Trim());
            Assert.Equal("HR", lines.GetValue("U_BaseRef", 0).Trim());
            // Planned quantity 6 is the order's 10 minus its actual 4.
            Assert.Equal(6d, double.Parse(lines.GetValue("U_PlannedQty", 0), System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal("CP24", lines.GetValue("U_ItemCode", 1).Trim());
            Assert.Equal("CP", lines.GetValue("U_BaseRef", 1).Trim());
            // The co-product's planned 3 minus its actual 0 gives 3.
            Assert.Equal(3d, double.Parse(lines.GetValue("U_PlannedQty", 1), System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
