using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Scheduling
{
    /// <summary>
    /// The manufacturing order selector selection criteria screen (menu DORBEFEN_MORSched), opened behind
    /// the licence check on a database of its own with 001's resource tables: it lists the warehouses
    /// ticked and the resource groups to choose from, refuses OK on a range whose from end lies above
    /// its to end, and on a valid one hands the criteria to the selector screen.
    /// </summary>
    public class MORSelectorSelectionCriteriaScreenTests
    {
        [Fact]
        public void AReversedRangeIsRefusedAndAValidOneIsHandedOn()
        {
            FreshDatabase.Make("sbo_test_sched_morssc", "Resources");
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_sched_morssc"))
            {
                db.Open();
                using (var fill = new NpgsqlCommand(@"
                    INSERT INTO ""@DORBEFEN_ORGR"" (""Code"", ""Name"", ""U_RscGrpCode"", ""U_RscGrpName"") VALUES ('1', '1', 'WELD', 'Welding');
                    INSERT INTO ""OWHS"" (""WhsCode"", ""WhsName"") VALUES ('W1', 'Main'), ('W2', 'Second')", db))
                    fill.ExecuteNonQuery();
            }
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var messages = new List<string>();
            application.StatusBarEvent += (text, type) => messages.Add(type + " " + text);

            FormDataHolder.Clear("morSelector");
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            Gui.DataTable warehouses = form.DataSources.DataTables.Item("whsDataTable");
            Assert.Equal(new[] { "W1 Y", "W2 Y" }, Enumerable.Range(0, warehouses.Rows.Count)
                .Select(i => $"{warehouses.GetValue("WhsCode", i)} {warehouses.GetValue("Select", i)}").ToArray());
            Gui.ComboBox groups = (Gui.ComboBox)form.Items.Item("rscGrp").Specific;
            Assert.Equal(new[] { "", "WELD" }, Enumerable.Range(0, groups.ValidValues.Count).Select(i => groups.ValidValues.Item(i).Value).ToArray());

            form.DataSources.UserDataSources.Item("morNo_f").ValueEx = "10";
            form.DataSources.UserDataSources.Item("morNo_t").ValueEx = "9";
            form.Items.Item("ok").Click();
            Assert.Contains(messages, m => m.StartsWith("smt_Error"));
            Assert.Null(FormDataHolder.GetResource("morSelector", "morSelector"));

            form.DataSources.UserDataSources.Item("morNo_f").ValueEx = "9";
            form.DataSources.UserDataSources.Item("morNo_t").ValueEx = "10";
            form.DataSources.UserDataSources.Item("started").ValueEx = "Y";
            try
            {
                form.Items.Item("ok").Click();
            }
            catch
            {
                // The screen it hands the criteria to (form type "MORSel") finds no order tables on this database.
            }
            object criteria = FormDataHolder.GetResource("morSelector", "morSelector");
            Assert.NotNull(criteria);
            Assert.Equal("9 10 ST W1\rW2", string.Join(" ", new[] { "FromDocNum", "ToDocNum", "Statuses", "Warehouses" }
                .Select(p => criteria.GetType().GetProperty(p).GetValue(criteria))));
        }

        /// <summary>A range given by its from end only (the item code) is open upwards: OK hands it on.</summary>
        [Fact]
        public void ARangeWithOnlyItsFromEndIsHandedOn()
        {
            FreshDatabase.Make("sbo_test_sched_morssc_open", "Resources");
            new ClientUser();
            FormDataHolder.Clear("morSelector");
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_MORSched").LoadForm();
            form.DataSources.UserDataSources.Item("itemCode_f").ValueEx = "A1";
            try
            {
                form.Items.Item("ok").Click();
            }
            catch
            {
                // The selector screen finds no order tables on this database.
            }
            object criteria = FormDataHolder.GetResource("morSelector", "morSelector");
            Assert.NotNull(criteria);
            Assert.Equal("A1", criteria.GetType().GetProperty("ItemCodePart1From").GetValue(criteria));
        }
    }
}
