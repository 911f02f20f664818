// The routing screen's "operation relations" entry of the operations matrix's right-click menu
// (RoutingContextMenuEventHandler) opens the relations screen (DORBEFEN_RtgOprRel) for the clicked operation; the
// operation picked there from its list (RoutingOperationRelationsEventHandler, the data selector) becomes its
// predecessor, the grid's delete row entry (RoutingOperationRelationsContextEventHandler) removes one, OK writes
// them back into the routing and the routing's Update keeps them in the database.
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

namespace CylaLia.ProcessForce.Tests.Routing
{
    public class RoutingOperationRelationsTests
    {
        static readonly MethodInfo run = typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic);
        Gui.Application application;

        void Do(params string[] words)
        {
            run.Invoke(null, new object[] { application, words[0], words.Skip(1).ToList() });
        }

        /// <summary>Right-clicks the item's row and picks the entry from the menu shown.</summary>
        void RightClick(Gui.Form form, string item, string column, string row, string entry)
        {
            Do("rclick", form.UniqueID, item, column, row);
            Do("menu", entry, form.UniqueID);
        }

        [Fact]
        public void ThePredecessorPickedInTheRelationsScreenIsKeptWithTheRouting()
        {
            // The user opens the grid's list of the operations PNT may wait for (CUT, DRL), picks CUT and presses OK.
            Assert.Equal("PNT 1 Y LG", EditRelationsOfPaint("sbo_test_routing_add", "", relations =>
            {
                Do("choose", relations.UniqueID, "oprGrd", "OprCode", "0", "x");
                Gui.Form selector = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_DataSelector", selector.TypeEx);
                Do("press", selector.UniqueID, "grid", "0");
                Do("press", selector.UniqueID, "selectBtn");
                Assert.Equal("CUT", ((Gui.Grid)relations.Items.Item("oprGrd").Specific).DataTable.GetValue("OprCode", 0));
            }));
        }

        [Fact]
        public void TheRelationDeletedInTheRelationsScreenIsGoneFromTheRouting()
        {
            // PNT waits for CUT and DRL; the user deletes the second row (DRL) and presses OK.
            Assert.Equal("PNT 1 Y LG", EditRelationsOfPaint("sbo_test_routing_del",
                "INSERT INTO \"@DORBEFEN_RTG5\" (\"Code\", \"LineId\", \"U_BaseLine\", \"U_POprLine\", \"U_LineNum\") VALUES ('1', 1, 3, '1', 1), ('1', 2, 3, '2', 2); " +
                "UPDATE \"@DORBEFEN_RTG1\" SET \"U_HasRelations\" = 'Y', \"U_RelationType\" = 'LG' WHERE \"LineId\" = 3",
                relations => RightClick(relations, "oprGrd", "OprCode", "1", "DORBEFEN_RtgOprRel_Delete_Row|" + relations.UniqueID + "|1")));
        }

        [Fact]
        public void APredecessorAlreadyPickedIsNotOfferedAgain()
        {
            // PNT waits for CUT; its list offers DRL only, the one row the selector takes without asking.
            Assert.Equal("PNT 1 Y LG | PNT 2 Y LG", EditRelationsOfPaint("sbo_test_routing_offer",
                "INSERT INTO \"@DORBEFEN_RTG5\" (\"Code\", \"LineId\", \"U_BaseLine\", \"U_POprLine\", \"U_LineNum\") VALUES ('1', 1, 3, '1', 1); " +
                "UPDATE \"@DORBEFEN_RTG1\" SET \"U_HasRelations\" = 'Y', \"U_RelationType\" = 'LG' WHERE \"LineId\" = 3",
                relations =>
                {
                    Do("choose", relations.UniqueID, "oprGrd", "OprCode", "1", "x");
                    Assert.Equal("DORBEFEN_RtgOprRel", application.Forms.ActiveForm.TypeEx);
                    Assert.Equal("DRL", ((Gui.Grid)relations.Items.Item("oprGrd").Specific).DataTable.GetValue("OprCode", 1));
                }));
        }

        /// <summary>
        /// A routing with the operations CUT, DRL and PNT, added on its screen (then the given rows), found again; the user
        /// opens the relations of PNT, edits them, presses OK there and Update on the routing. Returns the stored relations:
        /// operation, predecessor line, the operation's relation flag and type.
        /// </summary>
        string EditRelationsOfPaint(string database, string rows, System.Action<Gui.Form> edit)
        {
            Company company = FreshDatabase.Make(database, "Routings", "Operations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            rs.DoQuery("INSERT INTO \"@DORBEFEN_OOPR\" (\"Code\", \"Name\", \"U_OprCode\", \"U_OprName\") VALUES ('1', '1', 'CUT', 'Cutting'), ('2', '2', 'DRL', 'Drilling'), ('3', '3', 'PNT', 'Painting')");
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_13").LoadForm();
            var messages = new List<string>();
            Gui.StatusBarEventHandler status = (text, type) => { if (type != Gui.BoStatusBarMessageType.smt_Success) messages.Add(text); };
            application.StatusBarEvent += status;
            try
            {
                application.ActivateMenuItem("1282");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-R";
                ((Gui.EditText)form.Items.Item("rtgNamBox").Specific).Value = "Cut, drill, paint";
                var operations = (Gui.Matrix)form.Items.Item("rtgOprMtx").Specific;
                string[] codes = { "CUT", "DRL", "PNT" };
                for (int row = 1; row <= 3; row++)
                {
                    operations.AddRow(1, -1);
                    ((Gui.EditText)operations.Columns.Item("oprSeqCol").Cells.Item(row).Specific).Value = (row * 10).ToString();
                    ((Gui.EditText)operations.Columns.Item("oprCodCol").Cells.Item(row).Specific).Value = codes[row - 1];
                }
                form.Items.Item("1").Click();
                if (rows.Length > 0) rs.DoQuery(rows);
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("rtgCodBox").Specific).Value = "RTG-R";
                form.Items.Item("1").Click();

                RightClick(form, "rtgOprMtx", "oprCodCol", "3", "_RTGOPERReL2");
                Gui.Form relations = application.Forms.ActiveForm;
                Assert.Equal("DORBEFEN_RtgOprRel", relations.TypeEx);
                edit(relations);
                Do("press", relations.UniqueID, "1");
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, form.Mode);
                form.Items.Item("1").Click();

                Assert.Equal("", string.Join(" | ", messages));
                rs.DoQuery("SELECT T1.\"U_OprCode\", T0.\"U_POprLine\", T1.\"U_HasRelations\", T1.\"U_RelationType\" FROM \"@DORBEFEN_RTG5\" T0 JOIN \"@DORBEFEN_RTG1\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"LineId\" = T0.\"U_BaseLine\" WHERE T0.\"U_POprLine\" <> ''");
                var found = new List<string>();
                for (; !rs.EoF; rs.MoveNext())
                    found.Add(string.Join(" ", Enumerable.Range(0, 4).Select(i => rs.Fields.Item(i).Value.ToString().Trim())));
                return string.Join(" | ", found);
            }
            finally
            {
                application.StatusBarEvent -= status;
                form.Close();
                company.Disconnect();
            }
        }
    }
}
