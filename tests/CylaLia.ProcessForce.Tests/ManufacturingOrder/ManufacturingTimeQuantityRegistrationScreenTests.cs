// The manufacturing time quantity registration screen (menu DORBEFEN_TQR, form type DORBEFEN_QtyReg, its
// form XML) on a database of its own with 001's manufacturing order, reason and quantity registration
// tables, opened behind the licence check: in add mode a quantity typed for an order's resource line is
// saved as a registration row; in find mode the order, operation, resource and time type find it again.
using System;
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Runs one add-then-find round trip on a database named for this test alone, so the single-row
    /// check after saving sees only the row this test adds.
    /// </summary>
    public class ManufacturingTimeQuantityRegistrationScreenTests
    {
        /// <summary>
        /// Same database name that FreshDatabase.Make is given below; both the fill and the check
        /// after saving open it through this string.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_mo_tqr_screen";

        [Fact]
        public void AQuantityAddedForAResourceLineIsFoundAgain()
        {
            // The database is made first, then Setup.Update runs on it, and only then are the
            // order rows inserted, so the inserts find their tables.
            FreshDatabase.Make("sbo_test_mo_tqr_screen", "ManufacturingOrder", "Rework");
            new Setup(string.Empty, new List<ICustomField>(), true, "CylaLia.ProcessForce.Database.dll",
                "CylaLia.GarveLio.Database.Tables.TaskQuantityRegistration")
            {
                // Reports version 0 against a required 1, with no progress bar and actions left
                // out, for the Update call that follows.
                GetCurrentDbNumber = () => 0.0,
                GetRequiredDbNumber = () => 1.0,
                CreateProgressBar = false,
                OmmitActions = true,
            }.Update();
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                // One order (DocEntry 7) with operation CUT on routing operation code 1, and
                // resource SAW on that operation, whose U_LineNum 3 is the base line the saved row
                // is expected to carry.
                using (var fill = new NpgsqlCommand(@"
                    INSERT INTO ""@DORBEFEN_OMOR"" (""DocEntry"", ""DocNum"", ""U_ItemCode"") VALUES (7, 7, 'FG');
                    INSERT INTO ""@DORBEFEN_MOR12"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_RtgOprCode"", ""U_OprCode"", ""U_OprSequence"") VALUES (7, 1, 1, 1, 'CUT', 10);
                    INSERT INTO ""@DORBEFEN_MOR16"" (""DocEntry"", ""LineId"", ""U_LineNum"", ""U_RtgOprCode"", ""U_OprCode"", ""U_RscCode"") VALUES (7, 1, 3, 1, 'CUT', 'SAW');", db))
                    fill.ExecuteNonQuery();
            }

            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Run is a non-public static method of SAPbouiCOM.Commands; user wraps it so each step
            // is a verb (choose, set, press) followed by the form's UID, an item UID and a value,
            // acting on the form as a user would.
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            Action<string, string[]> user = (verb, args) => run.Invoke(null, new object[] { application, verb, new List<string>(args) });

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_TQR").LoadForm();
            // Menu 1282 is activated; the assert below confirms it leaves the form in add mode.
            application.ActivateMenuItem("1282");
            Assert.Equal(Gui.BoFormMode.fm_ADD_MODE, form.Mode);

            // The order is chosen from its list; the resource line is the one the resource list
            // hands back (its line number with the code).
            user("choose", new[] { form.UniqueID, "tbxOrder", "7" });
            user("set", new[] { form.UniqueID, "tbxopr", "CUT" });
            user("set", new[] { form.UniqueID, "tbxrsc", "SAW" });
            // RscLineNum is written straight into the user data source as the line number the
            // resource list would hand back, here 3 from the resource row filled above.
            form.DataSources.UserDataSources.Item("RscLineNum").Value = "3";
            user("set", new[] { form.UniqueID, "tbxTimeT", "R" });
            user("set", new[] { form.UniqueID, "tbxQt", "5" });
            user("press", new[] { form.UniqueID, "buttonOK" });

            // OK mode after the press shows the add went through; the database read below checks
            // what was saved.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            using (var db = new NpgsqlConnection(Connection))
            {
                db.Open();
                using (var row = new NpgsqlCommand(@"SELECT ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_Quantity"", ""U_SourceType"" FROM ""@DORBEFEN_OTQY""", db))
                using (var reader = row.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal("7 3 R 5 SBO", $"{reader.GetInt64(0)} {reader.GetInt64(1)} {reader.GetString(2)} {reader.GetDecimal(3):0.##} {reader.GetString(4)}");
                    Assert.False(reader.Read());
                }
            }

            // Menu 1281 is activated on the same form; the assert below confirms find mode.
            application.ActivateMenuItem("1281");
            Assert.Equal(Gui.BoFormMode.fm_FIND_MODE, form.Mode);
            user("set", new[] { form.UniqueID, "tbxOrder", "7" });
            user("set", new[] { form.UniqueID, "tbxopr", "CUT" });
            user("set", new[] { form.UniqueID, "tbxrsc", "SAW" });
            user("set", new[] { form.UniqueID, "tbxTimeT", "R" });
            // The same four keys typed in add mode (order, operation, resource, time type) are the
            // search; OK mode after the press means a match was loaded.
            user("press", new[] { form.UniqueID, "buttonOK" });

            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            // Trim drops any padding around the value before it is compared with the order's
            // DocNum 7.
            Assert.Equal("7", form.DataSources.UserDataSources.Item("DocNum").Value.Trim());
            // ValueEx is parsed with the invariant culture so the decimal point reads the same
            // under any machine locale; the total 5 equals the single quantity saved.
            Assert.Equal(5.0, double.Parse(form.DataSources.UserDataSources.Item("TlQt").ValueEx, System.Globalization.CultureInfo.InvariantCulture));
            var lines = (Gui.Matrix)form.Items.Item("qtyMtx").Specific;
            // One matrix row, on resource SAW, matches the one registration row.
            Assert.Equal(1, lines.RowCount);
            Assert.Equal("SAW", ((Gui.EditText)lines.GetCellSpecific("rscCol", 1)).Value);
        }
    }
}
