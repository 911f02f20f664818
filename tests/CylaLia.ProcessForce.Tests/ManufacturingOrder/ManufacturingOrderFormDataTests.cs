// The manufacturing order screen's data handler (ManufacturingOrderFormDataEventHandler): an order added with a
// phantom among its items asks to explode it, and Yes replaces the phantom by its bill's components (scaled to the
// line's quantity) and keeps the phantom in the order's phantoms; an order found lists its item's revisions; an order whose bill of materials does not belong to
// its item and revision is not updated, nor one whose last scrap line backflushes a batch item; an order updated keeps the lines of the children its form holds no data source for.
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.ManufacturingOrder
{
    /// <summary>
    /// Three tests, each on a database of its own, add or update orders through the screen's data
    /// handler and check the stored rows with SQL.
    /// </summary>
    public class ManufacturingOrderFormDataTests
    {
        /// <summary>
        /// Used by the first test's database setup and by Read. The other tests make databases of
        /// their own and read them another way.
        /// </summary>
        const string Database = "sbo_test_manufacturingorder_fdata";

        /// <summary>
        /// Opens a new connection to Database on each call and returns the first column of the
        /// first row as an invariant-culture string, so decimals print with a dot on any machine
        /// culture.
        /// </summary>
        static string Read(string sql)
        {
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + Database))
            {
                db.Open();
                using (var read = new NpgsqlCommand(sql, db))
                    return System.Convert.ToString(read.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        [Fact]
        public void APhantomExplodedOnAddBecomesItsBillsComponentsAndAnOrderOfAnotherItemsBillIsNotUpdated()
        {
            Company company = FreshDatabase.MakeWithUserFields(Database, new[] { "IGE1", "JDT1" }, "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "ManufacturingRelations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            // PH is the phantom. Its bill B-PH is written for a quantity of 2, with RM1 (warehouse
            // W1, issue type M, 4) and RM2 (no warehouse, issue type B, 1). FG gets item details
            // with revisions R1 and R2, which the revision combo check below expects.
            foreach (string sql in new[]
            {
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"Phantom\") VALUES ('FG', 'Cake', 'N'), ('PH', 'Dough', 'Y'), ('RM1', 'Flour', 'N'), ('RM2', 'Yeast', 'N')",
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-PH', 'B-PH', 'PH', 'R1', 2)",
                "INSERT INTO \"OITT\" (\"Code\") VALUES ('PH')",
                "INSERT INTO \"@DORBEFEN_BOM1\" (\"Code\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_Revision\", \"U_WhsCode\", \"U_IssueType\", \"U_Quantity\") " +
                    "VALUES ('B-PH', 1, 1, 'RM1', 'R1', 'W1', 'M', 4), ('B-PH', 2, 2, 'RM2', 'R1', '', 'B', 1)",
                "INSERT INTO \"@DORBEFEN_OIDT\" (\"Code\", \"Name\", \"U_ItemCode\") VALUES ('FG', 'FG', 'FG')",
                "INSERT INTO \"@DORBEFEN_IDT1\" (\"Code\", \"LineId\", \"U_Code\", \"U_Description\") VALUES ('FG', 1, 'R1', 'First'), ('FG', 2, 'R2', 'Second')",
            })
                rs.DoQuery(sql);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            try
            {
                // The new order is built straight in the data sources: header item FG with
                // quantity 1, and one item line of PH revision R1 in W2 with a result of 6.
                Gui.DBDataSource header = form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR");
                header.SetValue("U_ItemCode", 0, "FG");
                header.SetValue("U_Quantity", 0, "1");
                Gui.DBDataSource items = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR3");
                // The form may have no item row yet, so one is inserted before SetValue writes to
                // row 0.
                if (items.Size == 0) items.InsertRecord(0);
                items.SetValue("U_Sequence", 0, "1");
                items.SetValue("U_ItemCode", 0, "PH");
                items.SetValue("U_Revision", 0, "R1");
                items.SetValue("U_WhsCode", 0, "W2");
                items.SetValue("U_Result", 0, "6");
                ((Gui.Matrix)form.Items.Item("Items").Specific).LoadFromDataSource();

                // Client.Dispatch is not public and is reached by reflection. Sending answer 1
                // before the add supplies the answer to the explode question that the add raises.
                typeof(Gui.Application).Assembly.GetType("SAPbouiCOM.Client").GetMethod("Dispatch", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { "answer 1" });
                form.Items.Item("1").Click();

                // Exploding scales the bill by the line's 6 over the bill's 2, a factor of 3:
                // RM1's 4 gives 12 and RM2's 1 gives 3. RM1 keeps its bill warehouse W1, while
                // RM2, which has none in the bill, takes the phantom line's W2. Issue types come
                // from the bill lines. The float8 casts print the whole numbers as 12 and 3.
                Assert.Equal("RM1 W1 M 12|RM2 W2 B 3", Read("SELECT string_agg(concat_ws(' ', \"U_ItemCode\", \"U_WhsCode\", \"U_IssueType\", \"U_Result\"::float8), '|' ORDER BY \"U_ItemCode\") FROM \"@DORBEFEN_MOR3\""));
                // The phantom itself is kept in MOR2 with its revision and the line's result of 6.
                Assert.Equal("PH R1 6", Read("SELECT concat_ws(' ', \"U_ItemCode\", \"U_Revision\", \"U_Result\"::float8) FROM \"@DORBEFEN_MOR2\""));

                // Menu 1281 puts the form in find mode, and DocEntry 1 loads the order just added.
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
                form.Items.Item("1").Click();
                Assert.Equal(Gui.BoFormMode.fm_OK_MODE, form.Mode);
                // When the order is found, the Revision combo is filled from FG's item details
                // lines, each shown as code and description.
                var revisions = ((Gui.ComboBox)form.Items.Item("Revision").Specific).ValidValues;
                Assert.Equal("R1 First|R2 Second", string.Join("|", System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, revisions.Count), i => revisions.Item(i).Value + " " + revisions.Item(i).Description)));
                // B-PH belongs to PH, not to FG, so the update asking for quantity 3 must be
                // refused and the stored quantity stays 1.
                header.SetValue("U_BOMCode", 0, "B-PH");
                header.SetValue("U_Quantity", 0, "3");
                form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
                form.Items.Item("1").Click();
                Assert.Equal("1", Read("SELECT \"U_Quantity\"::float8 FROM \"@DORBEFEN_OMOR\""));
            }
            finally
            {
                // Closing in finally keeps a failed assertion from leaving the form open.
                form.Close();
            }
        }

        /// <summary>
        /// SC is batch-managed (ManBtchNum 'Y') and is the order's only scrap line, with issue type
        /// B. The change of remarks from First to Second must therefore not reach the database.
        /// </summary>
        [Fact]
        public void AnUpdateWhoseLastScrapLineIsABatchItemBackflushedIsRefused()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_manufacturingorder_fscrap", new[] { "IGE1", "JDT1" }, "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "ManufacturingRelations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string sql in new[]
            {
                "INSERT INTO \"OITM\" (\"ItemCode\", \"ItemName\", \"ManBtchNum\") VALUES ('FG', 'Cake', 'N'), ('SC', 'Crumbs', 'Y')",
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-FG', 'B-FG', 'FG', 'R1', 1)",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_BOMCode\", \"U_Quantity\", \"U_Remarks\") VALUES (1, 1, 'FG', 'R1', 'B-FG', 1, 'First')",
                "INSERT INTO \"@DORBEFEN_MOR4\" (\"DocEntry\", \"LineId\", \"U_LineNum\", \"U_ItemCode\", \"U_IssueType\") VALUES (1, 1, 1, 'SC', 'B')",
            })
                rs.DoQuery(sql);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            try
            {
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
                form.Items.Item("1").Click();
                // Only the remarks are edited, so a saved update would show as Second.
                form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").SetValue("U_Remarks", 0, "Second");
                form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
                form.Items.Item("1").Click();

                // First still being stored means the update was refused.
                Assert.Equal("First", ClientUser.Rows(company, "SELECT \"U_Remarks\" FROM \"@DORBEFEN_OMOR\""));
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// MOR15, MOR18 and MOR20 hold a binding property, an operation's actual run time and a
        /// relation. The form holds no data source for them, yet the update must leave them in
        /// place while it saves the new remarks.
        /// </summary>
        [Fact]
        public void AnUpdateKeepsTheBindingPropertiesOperationTimesAndRelationsTheFormDoesNotHold()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_manufacturingorder_fkeep", new[] { "IGE1", "JDT1" }, "ManufacturingOrder", "BillOfMaterials", "ItemDetails", "ManufacturingRelations");
            var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
            foreach (string sql in new[]
            {
                "INSERT INTO \"@DORBEFEN_OBOM\" (\"Code\", \"Name\", \"U_ItemCode\", \"U_Revision\", \"U_Quantity\") VALUES ('B-FG', 'B-FG', 'FG', 'R1', 1)",
                "INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\", \"U_Revision\", \"U_BOMCode\", \"U_Quantity\", \"U_Remarks\") VALUES (1, 1, 'FG', 'R1', 'B-FG', 1, 'First')",
                "INSERT INTO \"@DORBEFEN_MOR15\" (\"DocEntry\", \"LineId\", \"U_PrpCode\") VALUES (1, 1, 'TEMP')",
                "INSERT INTO \"@DORBEFEN_MOR18\" (\"DocEntry\", \"LineId\", \"U_ActualRunTime\") VALUES (1, 1, 60)",
                "INSERT INTO \"@DORBEFEN_MOR20\" (\"DocEntry\", \"LineId\", \"U_BaseLine\", \"U_POprLine\") VALUES (1, 1, 2, '1')",
            })
                rs.DoQuery(sql);
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            Gui.Application application = api.GetApplication();
            ConnectionHolder.Application = application;
            Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            Gui.Form form = FormDispatcher.Dispatch("DORBEFEN_6").LoadForm();
            try
            {
                application.ActivateMenuItem("1281");
                ((Gui.EditText)form.Items.Item("docEntry").Specific).Value = "1";
                form.Items.Item("1").Click();
                form.DataSources.DBDataSources.Item("@DORBEFEN_OMOR").SetValue("U_Remarks", 0, "Second");
                form.Mode = Gui.BoFormMode.fm_UPDATE_MODE;
                form.Items.Item("1").Click();

                // Its own connection is opened because Read is bound to the first test's database.
                using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=sbo_test_manufacturingorder_fkeep"))
                {
                    db.Open();
                    // Joins the new remarks with the three child rows' values in one string. Each
                    // of them must still be there to give Second TEMP 60 2>1.
                    using (var read = new NpgsqlCommand("SELECT concat_ws(' ', (SELECT \"U_Remarks\" FROM \"@DORBEFEN_OMOR\"), (SELECT \"U_PrpCode\" FROM \"@DORBEFEN_MOR15\"), " +
                        "(SELECT \"U_ActualRunTime\"::float8 FROM \"@DORBEFEN_MOR18\"), (SELECT \"U_BaseLine\" || '>' || \"U_POprLine\" FROM \"@DORBEFEN_MOR20\"))", db))
                        Assert.Equal("Second TEMP 60 2>1", read.ExecuteScalar());
                }
            }
            finally
            {
                form.Close();
            }
        }
    }
}
