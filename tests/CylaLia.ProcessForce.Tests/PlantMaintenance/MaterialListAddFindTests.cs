/*
 * Drives the material list screen end to end. It seeds a warehouse and an item, adds a list with
 * one line through UI commands, and reads the stored header and line rows straight from
 * PostgreSQL. It then looks the list up by its code and checks the form's mode and field states.
 * The line's unit and warehouse are never entered, so the stored 'pcs' and '01' must come from the
 * picked item's record.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The material list screen (menu DORBEFEN_MatList) on a database of its own with 001's material
    /// list object: a list added under a typed code with its description and a line (added with Data > Add Row,
    /// its item picked in the line's item column, quantity typed) is found again by that code, with its code box locked (the
    /// data handler moves on to the description box).
    /// </summary>
    public class MaterialListAddFindTests
    {
        [Fact]
        public void AMaterialListAddedUnderItsCodeIsFoundAgainWithItsCodeLocked()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_matlist", "PlantMaintenance.MaterialList", "ItemDetails");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_plantmaintenance_matlist"))
            {
                db.Open();
                // Item SEAL carries InvntryUom pcs and DfltWH 01, the two values the stored line
                // is expected to hold without being typed.
                new NpgsqlCommand(@"INSERT INTO ""OWHS"" (""WhsCode"") VALUES ('01'); INSERT INTO ""OITM"" (""ItemCode"", ""ItemName"", ""InvntryUom"", ""DfltWH"") VALUES ('SEAL', 'Seal', 'pcs', '01')", db).ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MatList").LoadForm();
            // Menu 1282 is activated before the code and description are typed; button 1 later
            // stores exactly these values.
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SEALKIT";
            ((Gui.EditText)form.Items.Item("DescTbx").Specific).Value = "Pump seal kit";
            MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // The right-click on the lines matrix gives menu 1292 its target; that adds the row
            // that the choose and cell commands then fill at row 1.
            run.Invoke(null, new object[] { application, "rclick", new List<string> { form.UniqueID, "DORBEFEN_MLT1" } });
            run.Invoke(null, new object[] { application, "menu", new List<string> { "1292" } });
            run.Invoke(null, new object[] { application, "choose", new List<string> { form.UniqueID, "DORBEFEN_MLT1", "ItemCode", "1", "SEAL" } });
            run.Invoke(null, new object[] { application, "cell", new List<string> { form.UniqueID, "DORBEFEN_MLT1", "Quantity", "1", "3" } });
            // Button 1 stores the list, and the database is checked at once, before the lookup
            // below.
            form.Items.Item("1").Click();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_plantmaintenance_matlist"))
            {
                db.Open();
                using (var read = new NpgsqlCommand(@"SELECT concat(""Code"", ' ', ""U_Description"") FROM ""@DORBEFEN_OMLT""", db))
                    Assert.Equal("SEALKIT Pump seal kit", read.ExecuteScalar());
                // The quantity is cast to float8 so 3 prints as plain 3; concat_ws joins the four
                // fields with single spaces.
                using (var read = new NpgsqlCommand(@"SELECT concat_ws(' ', ""U_ItemCode"", ""U_Quantity""::float8, ""U_UoM"", ""U_WhsCode"") FROM ""@DORBEFEN_MLT1""", db))
                    Assert.Equal("SEAL 3 pcs 01", read.ExecuteScalar());
            }

            // Menu 1281, then the typed code and button 1, look the list up by that code.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("CodeTbx").Specific).Value = "SEALKIT";
            form.Items.Item("1").Click();

            // OK mode with the description filled shows the record was loaded; the disabled code
            // box is the lock the data handler applies.
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Pump seal kit", ((Gui.EditText)form.Items.Item("DescTbx").Specific).Value.Trim());
            Assert.False(form.Items.Item("CodeTbx").Enabled);
        }
    }
}
