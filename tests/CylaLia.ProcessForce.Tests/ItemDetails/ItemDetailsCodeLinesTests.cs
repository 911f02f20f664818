// The item details screen's classification, group, phrase and text matrices (DORBEFEN_IDT3/5/6/7):
// a classification picked from the code column's list fills its line and opens the next, is saved
// with the record and shown when it is found; a ticked flag stamps the group line's update date, on that
// line only; the right-click delete removes a phrase line; the text code's link asks for the item text screen.
using System.Collections.Generic;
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

namespace CylaLia.ProcessForce.Tests.ItemDetails
{
    /// <summary>
    /// The two static fields are shared by the helpers; each test calls Open first, which replaces
    /// both with that test's application and company.
    /// </summary>
    public class ItemDetailsCodeLinesTests
    {
        private static Gui.Application application;
        private static Company company;

        /// <summary>
        /// Invokes the non-public static SAPbouiCOM.Commands.Run by reflection with the command
        /// name and its arguments as a list.
        /// </summary>
        private static void Run(string command, params string[] args)
        {
            typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands")
                .GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { application, command, new List<string>(args) });
        }

        /// <summary>
        /// Builds the database name from the suffix and always includes the ItemDetails tables,
        /// e.g. Open("cls", "ItemClassification") makes sbo_test_itemdetails_cls with ItemDetails
        /// and ItemClassification.
        /// </summary>
        private static Gui.Form Open(string database, params string[] moreTables)
        {
            company = FreshDatabase.Make("sbo_test_itemdetails_" + database, new[] { "ItemDetails" }.Concat(moreTables).ToArray());
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();
            // The UI assembly load and event registrations come before dispatching, so the form's
            // handlers are in place when it loads.
            return FormDispatcher.Dispatch("DORBEFEN_1").LoadForm();
        }

        // A line with the code given on the matrix (an empty one for none).
        private static Gui.DBDataSource Line(Gui.Form form, string table, string matrix, string field, string code)
        {
            Gui.DBDataSource lines = form.DataSources.DBDataSources.Item(table);
            // After Clear and one insert, the matrix shows exactly one row, row 1, holding the
            // given code.
            lines.Clear();
            lines.InsertRecord(0);
            lines.SetValue(field, 0, code);
            ((Gui.Matrix)form.Items.Item(matrix).Specific).LoadFromDataSource();
            return lines;
        }

        private static string Field(string sql)
        {
            var rs = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery(sql);
            // Returns the first field of the first record as a string, or null when the query
            // gives no records.
            return rs.RecordCount == 0 ? null : rs.Fields.Item(0).Value.ToString();
        }

        [Fact]
        public void APickedClassificationIsSavedAndShownAgain()
        {
            Gui.Form form = Open("cls", "ItemClassification");
            // The classification's Code is '1', the key picked from the list below; its class code
            // HAZ is what must be saved and shown.
            Field("INSERT INTO \"@DORBEFEN_OICL\" (\"Code\", \"Name\", \"U_ClsCode\", \"U_ClsName\") VALUES ('1', '1', 'HAZ', 'Hazardous')");
            Run("set", form.UniqueID, "idtItCTbx", "ITD-C");
            Gui.DBDataSource lines = Line(form, "@DORBEFEN_IDT3", "idtClsMtx", "U_ClsCode", "");
            // Chooses in row 1 of the code column, passing '1', the Code of the inserted
            // classification.
            Run("choose", form.UniqueID, "idtClsMtx", "clsCodCol", "1", "1");
            // Two records: the filled line plus the new empty line opened after it.
            Assert.Equal(2, lines.Size);
            Run("press", form.UniqueID, "1");
            // Joins the lines to their header by Code so only the line saved for item ITD-C is
            // read.
            Assert.Equal("HAZ", Field("SELECT l.\"U_ClsCode\" FROM \"@DORBEFEN_IDT3\" l JOIN \"@DORBEFEN_OIDT\" h ON h.\"Code\" = l.\"Code\" WHERE h.\"U_ItemCode\" = 'ITD-C'"));

            form.Select();
            // Find mode, then the item code and the find button bring the saved record back onto
            // the form.
            application.ActivateMenuItem("1281");
            Run("set", form.UniqueID, "idtItCTbx", "ITD-C");
            Run("press", form.UniqueID, "1");
            var matrix = (Gui.Matrix)form.Items.Item("idtClsMtx").Specific;
            // Matrix rows count from 1, so this is the first classification line as shown.
            Assert.Equal("HAZ", ((Gui.EditText)matrix.Columns.Item("clsCodCol").Cells.Item(1).Specific).Value.Trim());
        }

        [Fact]
        public void ATickedFlagStampsTheGroupLinesUpdateDate()
        {
            Gui.Form form = Open("grp");
            // The mode is set directly so the flag change happens on a record being added.
            form.Mode = Gui.BoFormMode.fm_ADD_MODE;
            Gui.DBDataSource lines = Line(form, "@DORBEFEN_IDT5", "idtGrpMtx", "U_GrpCode", "G1");
            // Ticks the flag in row 1, which is index 0 in the data source.
            Run("cell", form.UniqueID, "idtGrpMtx", "MSDSCol", "1", "Y");
            // The stamp is stored as the company date in yyyyMMdd form, e.g. 20240131 for January
            // 31.
            Assert.Equal(ConnectionHolder.GetCompanyDate("").ToString("yyyyMMdd"), lines.GetValue("U_UpdateDate", 0).Trim());
            Assert.Equal("Y", lines.GetValue("U_MSDS", 0).Trim());
        }

        [Fact]
        public void ATickedFlagOnTheSecondGroupLineLeavesTheFirstLineAsItWas()
        {
            Gui.Form form = Open("grp2");
            form.Mode = Gui.BoFormMode.fm_ADD_MODE;
            Gui.DBDataSource lines = Line(form, "@DORBEFEN_IDT5", "idtGrpMtx", "U_GrpCode", "G1");
            // A second record with code G2 is added and the matrix reloaded so that row 2 exists.
            lines.InsertRecord(1);
            lines.SetValue("U_GrpCode", 1, "G2");
            ((Gui.Matrix)form.Items.Item("idtGrpMtx").Specific).LoadFromDataSource();
            // Ticks row 2 only; the asserts then check index 0 kept G1 and index 1 holds the flag.
            Run("cell", form.UniqueID, "idtGrpMtx", "MSDSCol", "2", "Y");
            Assert.Equal("G1", lines.GetValue("U_GrpCode", 0).Trim());
            Assert.Equal("Y", lines.GetValue("U_MSDS", 1).Trim());
        }

        [Fact]
        public void TheDeleteRowEntryRemovesAPhraseLine()
        {
            Gui.Form form = Open("phr");
            form.Mode = Gui.BoFormMode.fm_ADD_MODE;
            Gui.DBDataSource lines = Line(form, "@DORBEFEN_IDT6", "idtPhMtx", "U_PhCode", "P1");
            // An empty second line is added, so after row 1 (P1) is deleted one empty line should
            // remain.
            lines.InsertRecord(1);
            ((Gui.Matrix)form.Items.Item("idtPhMtx").Specific).LoadFromDataSource();
            // During the before-action of the right-click the handler activates the matrix's
            // delete entry, as a user picking it from the menu would.
            application.RightClickEvent += (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                bubble = true;
                if (info.BeforeAction && info.FormUID == form.UniqueID)
                    application.ActivateMenuItem("DORBEFEN_ItemDetails|idtPhMtx|del");
            };
            // The right-click is on row 1, so the P1 line is the one deleted.
            Run("rclick", form.UniqueID, "idtPhMtx", "clsCodCol", "1");
            Assert.Equal(1, lines.Size);
            Assert.Equal("", lines.GetValue("U_PhCode", 0).Trim());
        }

        [Fact]
        public void TheTextCodesLinkAsksForTheItemTextScreen()
        {
            Gui.Form form = Open("txt", "ItemText");
            // The stored text code STORAGE is the code placed on the text line below.
            Field("INSERT INTO \"@DORBEFEN_OITX\" (\"Code\", \"Name\", \"U_TxtCode\") VALUES ('7', '7', 'STORAGE')");
            // Adds menu DORBEFEN_39 under 4352 so that a request for the item text screen arrives
            // as a menu event that can be counted.
            string menus = "<Application><Menus><action type=\"add\"><Menu UniqueID=\"DORBEFEN_39\" FatherUID=\"4352\" String=\"Texts\"/></action></Menus></Application>";
            application.LoadBatchActions(ref menus);
            // Counted only on before-actions of DORBEFEN_39; exactly 1 means the link asked for
            // the screen once.
            int asked = 0;
            application.MenuEvent += (ref Gui.MenuEvent menu, out bool bubble) =>
            {
                bubble = true;
                if (menu.BeforeAction && menu.MenuUID == "DORBEFEN_39")
                    asked++;
            };
            Line(form, "@DORBEFEN_IDT7", "idtTxtMtx", "U_TxtCode", "STORAGE");
            // Follows the link of row 1 of the text matrix.
            Run("link", form.UniqueID, "idtTxtMtx", "clsCodCol", "1");
            Assert.Equal(1, asked);
        }
    }
}
