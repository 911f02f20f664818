// The manufacturing order screen's right-click entries that its menu handler (ManufacturingOrderContextMenuEventHandler
// .2) carries out before the click: the costed order opened for a saved order, its planned costs refreshed
// from the item costings, a component line's substitute record made or extended for the product, and the report of a
// component line's substitutes.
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

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Each test builds its own named database, opens order 1 through OpenOrder, picks one
    /// right-click entry through RightClickAndPick, and then checks the form the entry opened, the
    /// order's own data sources, or rows read straight back from PostgreSQL.
    /// </summary>
    public class ManufacturingOrderRightClickEntriesTests
    {
        /// <summary>
        /// Returns the order screen with order 1 loaded and hands back the GUI application through
        /// the out parameter; the caller's SQL must insert that order, because the lookup always
        /// asks for entry 1.
        /// </summary>
        static Gui.Form OpenOrder(string database, string[] sql, out Gui.Application application)
        {
            // Every call makes a fresh database with the listed user-field groups, so each test
            // gets its own database name and tests share no rows.
            Company company = FreshDatabase.MakeWithUserFields(database, new[] { "OITB" }, "ManufacturingOrder", "ItemDetails", "Configuration",
                "ManufacturingRelations", "Operations", "Resources", "Costing.ResourceCosting", "Costing.ItemCosting", "OperationTimeRecordings", "Substitute");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // The statements run in array order on one recordset, so header rows are inserted
            // before the line rows that belong to them.
            foreach (string statement in sql)
                rs.DoQuery(statement);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            application = api.GetApplication();
            // The application is stored in the shared ConnectionHolder so that code outside the
            // test works against the same GUI session.
            ConnectionHolder.Application = application;
            // The UI assembly is loaded and the events are registered before the form is
            // dispatched, so the screen's handlers are attached before any of its events fire.
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            // Menu 1281 is activated, docEntry is filled with 1 and item 1 is clicked; the
            // assertion then requires OK mode, which the tests take as the saved order being
            // loaded without edits.
            application.ActivateMenuItem("1281");
            ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
            form.Items.Item("1").Click();
            Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
            return form;
        }

        /// <summary>
        /// Sends a right-click to the form at the given place and activates menuUid from inside the
        /// right-click event. With no place given it clicks docEntry; a place of Items, col_1, 1
        /// clicks row 1 of column col_1 in item Items.
        /// </summary>
        static void RightClickAndPick(Gui.Application application, Gui.Form form, string menuUid, params string[] place)
        {
            Gui.RightClickEventHandler click = (ref Gui.ContextMenuInfo info, out bool bubble) =>
            {
                // Bubbling is left on so the application's own right-click handling still runs
                // after this handler.
                bubble = true;
                // Only the before phase of a click on this form fires the pick, so the entry is
                // activated once and clicks on other forms are ignored.
                if (info.BeforeAction && info.FormUID == form.UniqueID) application.ActivateMenuItem(menuUid);
            };
            application.RightClickEvent += click;
            try
            {
                // The non-public static SAPbouiCOM.Commands.Run is reached by reflection and given
                // the application, the verb rclick, and an argument list that starts with the
                // form's UID.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Commands").GetMethod("Run", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { application, "rclick", new[] { form.UniqueID }.Concat(place.Length > 0 ? place : new[] { "docEntry" }).ToList() });
            }
            finally
            {
                // Unsubscribing in finally keeps a failed run from leaving the handler attached to
                // the shared application, where it would pick the entry again on later clicks.
                application.RightClickEvent -= click;
            }
        }

        [Fact]
        public void TheCostedOrderEntryOpensTheOrdersCosts()
        {
            // The one component line has planned quantity 10 and item cost 2; the expected planned
            // cost of 20 matches 10 × 2.
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_costed", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Description\", \"U_Revision\", \"U_Quantity\", \"U_ActualQty\", \"U_Status\") " +
                    "VALUES (1, 1, 'FG', 'Bread', 'R1', 5, 4, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Description\", \"U_PlannedQty\", \"U_ActualQty\", \"U_ItemCost\", \"U_FixedCost\", \"U_VariableCost\", \"U_ActCost\") " +
                    "VALUES (1, 1, 1, 1, 'RM', 'Flour', 10, 12, 2, 0.5, 0.25, 26)",
            }, out Gui.Application application);

            // The UIDs of all forms open beforehand are recorded, so the costed-order form can be
            // told apart from any earlier form of the same type.
            var before = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i).UniqueID).ToList();
            RightClickAndPick(application, order, "DORBEFEN_M_OPER_PLCOPERDTLS");

            // Single fails when no new form of that type has opened and also when more than one
            // has.
            Gui.Form costed = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i))
                .Single(f => f.TypeEx == "DORBEFEN_CstdMoMts" && !before.Contains(f.UniqueID));
            try
            {
                Assert.Equal("1", costed.DataSources.UserDataSources.Item("DocNo").ValueEx);
                Assert.Equal("FG", costed.DataSources.UserDataSources.Item("ItemCode").ValueEx);
                Assert.Equal("20", costed.DataSources.UserDataSources.Item("PlnMCst").ValueEx);
            }
            finally
            {
                // Both forms are closed in finally so a failed assertion does not leave them open
                // in the application.
                costed.Close();
                order.Close();
            }
        }

        [Fact]
        public void TheRefreshEntryTakesTheLinesCostsFromTheirItemCosting()
        {
            // Component RM has warehouse W2 and revision R1, and costing C1 for RM/R1 has one row
            // each for W1 and W2. NOCOST has no costing record at all.
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_refresh", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 'R1', 5, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\", \"U_ItemCost\") " +
                    "VALUES (1, 1, 1, 1, 'RM', 'R1', 'W2', 1), (1, 2, 2, 2, 'NOCOST', 'R1', 'W1', 4)",
                "INSERT INTO \"@DORBEFEN_OITC\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_RevCode\", \"U_CostCategoryCode\") VALUES ('C1', 'C1', 'RM', 'R1', '000')",
                "INSERT INTO \"@DORBEFEN_ITC1\" (\"Code\", \"LineId\", \"U_WhsCode\", \"U_ItemCost\", \"U_FixOHSubTotal\", \"U_VarOHSubTotal\") " +
                    "VALUES ('C1', 1, 'W1', 3, 0, 0), ('C1', 2, 'W2', 6, 1.5, 0.5)",
            }, out Gui.Application application);
            try
            {
                // The command answer 1 is sent through the non-public SAPbouiCOM.Client.Dispatch
                // before the entry is picked.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetMethod("Dispatch", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { "answer 1" });
                RightClickAndPick(application, order, "DORBEFEN_MOR_RefreshMorPlannedCosts");

                Gui.DBDataSource lines = order.DataSources.DBDataSources.Item("@DORBEFEN_MOR3");
                // RM takes item cost 6 and fixed cost 1.5 from its W2 costing row, not cost 3 from
                // the W1 row, so the costing row is matched by the line's warehouse.
                Assert.Equal(6.0, double.Parse(lines.GetValue("U_ItemCost", 0), System.Globalization.CultureInfo.InvariantCulture), 6);
                Assert.Equal(1.5, double.Parse(lines.GetValue("U_FixedCost", 0), System.Globalization.CultureInfo.InvariantCulture), 6);
                // NOCOST keeps its stored cost of 4 because it has no costing to refresh from.
                Assert.Equal(4.0, double.Parse(lines.GetValue("U_ItemCost", 1), System.Globalization.CultureInfo.InvariantCulture), 6);
                // Changing the line costs puts the order into update mode, so the refreshed costs
                // stay unsaved until the order is saved.
                Assert.Equal(Gui.BoFormMode.fm_UPDATE_MODE, order.Mode);
            }
            finally
            {
                order.Close();
            }
        }

        [Fact]
        public void TheSubstitutesReportEntryListsTheLinesSubstitutesTheProductAllows()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_subrep", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 'R1', 5, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\", \"U_Result\") " +
                    "VALUES (1, 1, 1, 1, 'RM', 'R1', 'W1', 10)",
                "INSERT INTO \"@DORBEFEN_OSIT\" (\"Code\", \"Name\") VALUES ('RM', 'RM')",
                "INSERT INTO \"@DORBEFEN_SIT1\" (\"Code\", \"LineId\", \"U_Revision\", \"U_SItemCode\", \"U_SRevision\", \"U_Ratio\", \"U_RplItm\") " +
                    "VALUES ('RM', 1, 'R1', 'SUB1', 'R1', 2, 'Y'), ('RM', 2, 'R1', 'SUB2', 'R1', 1, 'Y')",
                "INSERT INTO \"@DORBEFEN_SIT2\" (\"Code\", \"LineId\", \"U_ParentLineNo\", \"U_BomCode\", \"U_BomRevCode\", \"U_DisableSubs\") VALUES ('RM', 1, '2', 'FG', 'R1', 'Y')",
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\") VALUES ('SUB1', 'Sugar'), ('SUB2', 'Honey')",
                "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\") VALUES ('SUB1', 'W1', 7)",
            }, out Gui.Application application);
            var before = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i).UniqueID).ToList();
            // The click lands on row 1 of column col_1 in the component matrix, the RM line.
            RightClickAndPick(application, order, "DORBEFEN_RepSubMenu", "Items", "col_1", "1");

            Gui.Form report = Enumerable.Range(0, application.Forms.Count).Select(i => application.Forms.Item(i))
                .Single(f => f.TypeEx == "DORBEFEN_SubRep" && !before.Contains(f.UniqueID));
            try
            {
                Gui.DataTable data = report.DataSources.DataTables.Item("Data");
                // SUB2 is left out because its SIT2 row disables it for FG R1, the order's product
                // and revision.
                Assert.Equal(1, data.Rows.Count);
                Assert.Equal("SUB1", data.GetValue("SubCode", 0));
                // The stock of 7 comes from SUB1's OITW row for W1, the warehouse on the RM line.
                Assert.Equal(7.0, (double)data.GetValue("InStock", 0), 6);
                // The required quantity of 20 matches the line's result of 10 times SUB1's ratio
                // of 2.
                Assert.Equal(20.0, (double)data.GetValue("ReqQty", 0), 6);
            }
            finally
            {
                report.Close();
                order.Close();
            }
        }

        [Fact]
        public void TheEditSubstitutesEntryMakesTheLinesSubstituteRecordForTheProduct()
        {
            // No substitute record exists for RM beforehand; the line has revision R2, while the
            // order's product is FG revision R1.
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_subedit", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 'R1', 5, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\") VALUES (1, 1, 1, 1, 'RM', 'R2', 'W1')",
            }, out Gui.Application application);
            try
            {
                RightClickAndPick(application, order, "DORBEFEN_BomSubMenu", "Items", "col_1", "1");

                // The result is read over a direct Npgsql connection to the test database, not
                // through the application, so the check sees what was actually written.
                using (var db = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_manufacturingorder_subedit"))
                {
                    db.Open();
                    // SIT2 rows point at their SIT1 line through U_ParentLineNo, a string, so
                    // LineId is cast to match it.
                    using (var query = new Npgsql.NpgsqlCommand("SELECT T1.\"U_Revision\", T2.\"U_ParentRevCode\", T2.\"U_BomCode\", T2.\"U_BomRevCode\" FROM \"@DORBEFEN_SIT1\" T1 " +
                        "JOIN \"@DORBEFEN_SIT2\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_ParentLineNo\" = CAST(T1.\"LineId\" AS VARCHAR(20)) WHERE T1.\"Code\" = 'RM'", db))
                    using (var reader = query.ExecuteReader())
                    {
                        Assert.True(reader.Read());
                        // The new substitute line and its product row both carry the line's
                        // revision R2, while the BOM code and BOM revision come from the order's
                        // header, FG and R1.
                        Assert.Equal("R2", reader.GetString(0));
                        Assert.Equal("R2", reader.GetString(1));
                        Assert.Equal("FG", reader.GetString(2));
                        Assert.Equal("R1", reader.GetString(3));
                    }
                }
            }
            finally
            {
                order.Close();
            }
        }

        [Fact]
        public void TheEditSubstitutesEntryAddsTheLinesRevisionBesideTheRecordsOwn()
        {
            Gui.Form order = OpenOrder("sbo_test_manufacturingorder_subadd", new[]
            {
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\", \"U_Status\") VALUES (1, 1, 'FG', 'R1', 5, 'NS')",
                "INSERT INTO \"@DORBEFEN_MOR3\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_Sequence\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\") VALUES (1, 1, 1, 1, 'RM', 'R2', 'W1')",
                "INSERT INTO \"@DORBEFEN_OSIT\" (\"Code\", \"Name\") VALUES ('RM', 'RM')",
                "INSERT INTO \"@DORBEFEN_SIT1\" (\"Code\", \"LineId\", \"U_Revision\", \"U_SItemCode\", \"U_Ratio\") VALUES ('RM', 1, 'R1', 'SUB1', 1)",
            }, out Gui.Application application);
            try
            {
                RightClickAndPick(application, order, "DORBEFEN_BomSubMenu", "Items", "col_1", "1");

                using (var db = new Npgsql.NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_manufacturingorder_subadd"))
                {
                    db.Open();
                    using (var query = new Npgsql.NpgsqlCommand("SELECT string_agg(T1.\"LineId\" || ' ' || T1.\"U_Revision\" || ' ' || COALESCE(T2.\"U_BomCode\", '-'), ',' ORDER BY T1.\"LineId\") " +
                        "FROM \"@DORBEFEN_SIT1\" T1 LEFT JOIN \"@DORBEFEN_SIT2\" T2 ON T2.\"Code\" = T1.\"Code\" AND T2.\"U_ParentLineNo\" = CAST(T1.\"LineId\" AS VARCHAR(20)) WHERE T1.\"Code\" = 'RM'", db))
                        Assert.Equal("1 R1 -,2 R2 FG", query.ExecuteScalar());
                }
            }
            finally
            {
                order.Close();
            }
        }
    }
}
