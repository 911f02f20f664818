/*
 * Drives the maintainable item form through add-then-find round trips against a database made by
 * FreshDatabase.Make. The first test puts the header and one meter line into the form's data
 * sources, saves, then finds the item by code and checks what the form shows and which controls
 * are open. Status bar messages are collected, so any error raised during that round trip fails
 * the test. The second test types an attachment line through the client's reflected command method
 * and checks that the matrix shows the line after the find.
 */
using System.Collections.Generic;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.PlantMaintenance
{
    /// <summary>
    /// The maintainable item screen (menu DORBEFEN_MainItem) with its data handler: an item added there
    /// with an effective meter line is found again by its code, with its meter, and its assignment check
    /// box open (no order names it yet) while the meter unit stays closed (parameters not freed).
    /// An attachment line typed into its matrix is kept and found again.
    /// </summary>
    public class MaintainableItemAddFindTests
    {
        [Fact]
        public void AnItemAddedWithAMeterIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_plantmaintenance_addfind", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // Each message is stored as its type name, a space and the text, so an error shows as
            // a string starting with smt_Error.
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            application.ActivateMenuItem("1282");
            ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "PUMP1";
            form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT").SetValue("U_Description", 0, "Cooling pump");
            Gui.DBDataSource meters = form.DataSources.DBDataSources.Item("@DORBEFEN_MIT1");
            // The meter data source is cleared and given a single record at index 0, so the item
            // saves with exactly this meter line.
            meters.Clear();
            meters.InsertRecord(0);
            meters.SetValue("U_EMType", 0, "HRS");
            meters.SetValue("U_EntryType", 0, "R");
            ((Gui.Matrix)form.Items.Item("DORBEFEN_MIT1").Specific).LoadFromDataSource();
            // The matrix was loaded from the data source just before this, so it shows the meter
            // line when item 1 saves the form.
            form.Items.Item("1").Click();
            // The code is typed again after the menu, so the second press of item 1 looks the item
            // up by that code.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("MiCodeTbx").Specific).Value = "PUMP1";
            form.Items.Item("1").Click();

            // This is checked first, so a failed save or find reports through this assert before
            // any field comparison runs.
            Assert.DoesNotContain(messages, m => m.StartsWith("smt_Error"));
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            Assert.Equal("Cooling pump", form.DataSources.DBDataSources.Item("@DORBEFEN_OMIT").GetValue("U_Description", 0).Trim());
            Assert.Equal("HRS", form.DataSources.DBDataSources.Item("@DORBEFEN_MIT1").GetValue("U_EMType", 0).Trim());
            Assert.True(form.Items.Item("AssgndOCbx").Enabled);
            Assert.False(form.Items.Item("MtrUntCmb").Enabled);
        }

        // An attachment line typed into its matrix stays past the reload after each typed cell, is saved and shown again.
        [Fact]
        public void AnAttachmentLineTypedIsFoundAgain()
        {
            FreshDatabase.Make("sbo_test_pm_mi_attachment", "PlantMaintenance.MaintainableItem", "PlantMaintenance.MaintenanceOrder");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            // Wraps Commands.Run: the first word is the command, and the remaining words become
            // its argument list.
            System.Action<string[]> user = words => run.Invoke(null, new object[] { application, words[0], new List<string>(words).GetRange(1, words.Length - 1) });

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MainItem").LoadForm();
            application.ActivateMenuItem("1282");
            user(new[] { "set", form.UniqueID, "MiCodeTbx", "PUMP2" });
            // The right click on the Path cell of row 1 comes before menu 1292 on the same form,
            // so the menu follows a click on the attachment matrix.
            user(new[] { "rclick", form.UniqueID, "DORBEFEN_MIT2", "Path", "1" });
            user(new[] { "menu", "1292", form.UniqueID });
            // Each cell command names the form, matrix, column, row and value. Row 1 is the row
            // right-clicked above.
            user(new[] { "cell", form.UniqueID, "DORBEFEN_MIT2", "Path", "1", "C:\\docs" });
            user(new[] { "cell", form.UniqueID, "DORBEFEN_MIT2", "FileName", "1", "seal.pdf" });
            user(new[] { "press", form.UniqueID, "1" });
            application.ActivateMenuItem("1281");
            user(new[] { "set", form.UniqueID, "MiCodeTbx", "PUMP2" });
            user(new[] { "press", form.UniqueID, "1" });

            var lines = (Gui.Matrix)form.Items.Item("DORBEFEN_MIT2").Specific;
            // Exactly one line remains after the find: the typed line was saved once.
            Assert.Equal(1, lines.RowCount);
            Assert.Equal("C:\\docs seal.pdf", lines.Columns.Item("Path").Cells.Item(1).Specific.Value + " " + lines.Columns.Item("FileName").Cells.Item(1).Specific.Value);
        }
    }
}
