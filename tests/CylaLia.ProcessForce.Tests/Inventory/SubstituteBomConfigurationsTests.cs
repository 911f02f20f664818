// The substitutes screen's bill configurations (@DORBEFEN_SIT2): a line's "Default for All BOMs" unticked opens its
// grid, where a bill picked with its ratio is saved by the update and shown again when the entry is found; a bill
// given on a new entry before its add is saved by the add and shown again when the entry is found. A bill is picked
// on the last line too; a new entry after a Find saves none of the found entry's bills; a bill picked on a line keeps
// the bill saved on another.
using System.Linq;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Inventory
{
    /// <summary>
    /// Five facts share Open. Open seeds four items, R1 revision rows for ITM1 and ITM2, and bill
    /// FG1 whose lines take ITM1 and ITM2 at R1. It then adds ITM1 with two substitute lines and
    /// finds it again. records and act are static, so each call to Open replaces them and Bills
    /// reads whichever database Open made last.
    /// </summary>
    public class SubstituteBomConfigurationsTests
    {
        /// <summary>
        /// A recordset on the newest database, used for Open's seed inserts and for every Bills
        /// query.
        /// </summary>
        static Recordset records;
        /// <summary>
        /// Runs one space-separated command: the first word is the verb, and the rest are arguments
        /// with "F" replaced by the form's UniqueID. For example, "choose F DataMtx BomCode 1 FG1"
        /// becomes choose with [UniqueID, DataMtx, BomCode, 1, FG1]. Because of this, no argument
        /// can contain a space.
        /// </summary>
        static System.Action<string> act;

        static Gui.Form Open(string database)
        {
            Company company = FreshDatabase.Make(database, "Substitute", "BillOfMaterials", "ItemDetails");
            records = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // FG1's two lines take ITM1 and ITM2 at revision R1. This is what lets FG1 be picked
            // in the configuration grid of either item's R1 lines.
            records.DoQuery("INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('ITM1', 'One'), ('ITM2', 'Two'), ('RM1', 'Raw'), ('FG1', 'Cake');" +
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_ParentItemCode\", \"U_Status\") VALUES ('ITM1', 1, 'R1', 'ITM1', 'ACT'), ('ITM2', 1, 'R1', 'ITM2', 'ACT');" +
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\") VALUES ('FG1', 'FG1', 'FG1', 'R1');" +
                "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_ItemCode\", \"U_Revision\") VALUES ('FG1', 1, 'ITM1', 'R1'), ('FG1', 2, 'ITM2', 'R1')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            var run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_Substitute").LoadForm();
            act = line => run.Invoke(null, new object[] { application, line.Split(' ')[0], line.Split(' ').Skip(1).Select(w => w == "F" ? form.UniqueID : w).ToList() });
            // ITM1 with two substitute lines of its revision R1, added and found again.
            foreach (string line in new[] { "menu 1282", "choose F CodeTbx ITM1", "rclick F DORBEFEN_SIT1", "menu 1292", "choose F DORBEFEN_SIT1 SItemCode 1 RM1",
                "choose F DORBEFEN_SIT1 ItemRev 1 R1", "rclick F DORBEFEN_SIT1", "menu 1292", "choose F DORBEFEN_SIT1 SItemCode 2 RM1", "choose F DORBEFEN_SIT1 ItemRev 2 R1",
                "press F 1", "menu 1281", "set F CodeTbx ITM1", "press F 1" })
                act(line);
            // The form comes back after the find, so each fact starts on the found ITM1 entry with
            // two lines.
            return form;
        }

        static string Bills()
        {
            // Builds one string with a "Code LineNo BomCode Ratio" entry per row, comma-joined and
            // ordered by code then line. Casting the ratio to INT makes a ratio of 3 read "3"
            // rather than a decimal. When the table is empty, the facts expect "".
            records.DoQuery("SELECT string_agg(\"Code\" || ' ' || \"U_ParentLineNo\" || ' ' || \"U_BomCode\" || ' ' || CAST(\"U_Ratio\" AS INT), ',' ORDER BY \"Code\", \"U_ParentLineNo\") FROM \"@DORBEFEN_SIT2\"");
            return records.Fields.Item(0).Value.ToString();
        }

        [Fact]
        public void ABillPickedOnAnUntickedLineIsSavedAndFoundAgain()
        {
            Gui.Form form = Open("sbo_test_inventory_subbills");
            foreach (string line in new[] { "cell F DORBEFEN_SIT1 Default 1 N", "choose F DataMtx BomCode 1 FG1", "cell F DataMtx Ratio 1 3", "press F 1",
                "menu 1281", "set F CodeTbx ITM1", "press F 1", "press F DORBEFEN_SIT1 1" })
                act(line);

            Assert.Equal("ITM1 1 FG1 3", Bills());
            Assert.Equal("FG1", form.DataSources.DataTables.Item("Data").GetValue("BomCode", 0));
        }

        [Fact]
        public void ABillGivenOnANewEntryIsSavedByItsAddAndFoundAgain()
        {
            Gui.Form form = Open("sbo_test_inventory_subbilladd");
            // The new ITM2 entry gets its lines and its bill before item 1 is pressed. The add
            // alone must therefore save the bill, with nothing saved on ITM2 beforehand.
            foreach (string line in new[] { "menu 1282", "choose F CodeTbx ITM2", "rclick F DORBEFEN_SIT1", "menu 1292", "choose F DORBEFEN_SIT1 SItemCode 1 RM1",
                "choose F DORBEFEN_SIT1 ItemRev 1 R1", "rclick F DORBEFEN_SIT1", "menu 1292", "choose F DORBEFEN_SIT1 SItemCode 2 RM1", "choose F DORBEFEN_SIT1 ItemRev 2 R1",
                "cell F DORBEFEN_SIT1 Default 1 N", "choose F DataMtx BomCode 1 FG1", "cell F DataMtx Ratio 1 2", "press F 1",
                "menu 1281", "set F CodeTbx ITM2", "press F 1", "press F DORBEFEN_SIT1 1" })
                act(line);

            Assert.Equal("ITM2 1 FG1 2", Bills());
            Assert.Equal("FG1", form.DataSources.DataTables.Item("Data").GetValue("BomCode", 0));
        }

        [Fact]
        public void ABillIsPickedOnTheLastLine()
        {
            Open("sbo_test_inventory_sublastbill");
            foreach (string line in new[] { "cell F DORBEFEN_SIT1 Default 2 N", "choose F DataMtx BomCode 1 FG1", "press F 1" })
                act(line);

            Assert.Equal("ITM1 2 FG1 1", Bills());
        }

        [Fact]
        public void ANewEntryAfterAFindSavesNoneOfTheFoundEntrysBills()
        {
            Gui.Form form = Open("sbo_test_inventory_subnewbills");
            foreach (string line in new[] { "cell F DORBEFEN_SIT1 Default 1 N", "choose F DataMtx BomCode 1 FG1", "menu 1282", "choose F CodeTbx ITM2",
                "rclick F DORBEFEN_SIT1", "menu 1292", "choose F DORBEFEN_SIT1 SItemCode 1 RM1", "choose F DORBEFEN_SIT1 ItemRev 1 R1", "press F 1" })
                act(line);

            Assert.Equal("", Bills());
        }

        [Fact]
        public void ABillPickedOnALineKeepsTheBillSavedOnAnother()
        {
            Open("sbo_test_inventory_subkeptbill");
            foreach (string line in new[] { "cell F DORBEFEN_SIT1 Default 1 N", "choose F DataMtx BomCode 1 FG1", "press F 1", "menu 1281", "set F CodeTbx ITM1", "press F 1",
                "cell F DORBEFEN_SIT1 Default 2 N", "choose F DataMtx BomCode 1 FG1", "cell F DataMtx Ratio 1 2", "press F 1" })
                act(line);

            Assert.Equal("ITM1 1 FG1 1,ITM1 2 FG1 2", Bills());
        }
    }
}
