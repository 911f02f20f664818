/*
 * Checks that the sales orders selector of a manufacturing order lists only those lines, of the
 * sales orders handed to it, that carry the order's item. The constructor creates its own database
 * when it is missing and adds the manufacturing order table with an ItemCode field on the first
 * run. It then replaces manufacturing order 77 and sales orders 801 to 803 with fixed rows. The
 * test connects the UI API, registers the event handlers, and fills SalesOrdersDataTransferer's
 * static hand-over state by reflection, as the order's screen does. It then opens the selector
 * through FormDispatcher and compares each matrix row as a space-joined string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using static CylaLia.Core.UI.UIInitializator;
using Npgsql;
using SAPbobsCOM;
using Xunit;
using Gui = SAPbouiCOM;

namespace CylaLia.ProcessForce.Tests.Pick
{
    /// <summary>
    /// The sales orders selector of a manufacturing order (form DORBEFEN_SOSF, menu morSalOrd1),
    /// opened behind the licence check as the order's screen opens it: it lists the lines of the
    /// order's sales orders that are for the order's item. On a database of its own.
    /// </summary>
    public class SalesOrdersSelectorScreenTests : IDisposable
    {
        /// <summary>
        /// SBO_DI_CONNECTION gets this value, and Sql opens it for the seeding statements.
        /// </summary>
        const string Connection = "Host=127.0.0.1;Username=postgres;Database=sbo_test_pick_pick5sos";
        readonly Company company;

        public SalesOrdersSelectorScreenTests()
        {
            Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", Connection);
            // The database is created over the postgres maintenance database only when pg_database
            // lacks it. Later runs reuse it, and the deletes below reset the seeded rows.
            using (var admin = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                admin.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = 'sbo_test_pick_pick5sos'", admin))
                    if (exists.ExecuteScalar() == null)
                        using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_pick_pick5sos", admin))
                            create.ExecuteNonQuery();
            }
            company = new Company();
            Assert.Equal(0, company.Connect());
            ConnectionHolder.Initialize(null, company);

            var table = (UserTablesMD)company.GetBusinessObject(BoObjectTypes.oUserTables);
            // The table and its single field are made only when the table is missing; an existing
            // table is used as it is.
            if (!table.GetByKey("DORBEFEN_OMOR"))
            {
                table.TableName = "DORBEFEN_OMOR";
                table.TableDescription = "Manufacturing orders";
                table.TableType = BoUTBTableType.bott_Document;
                Assert.Equal(0, table.Add());
                var field = (UserFieldsMD)company.GetBusinessObject(BoObjectTypes.oUserFields);
                field.TableName = "@DORBEFEN_OMOR";
                field.Name = "ItemCode";
                field.Description = "ItemCode";
                field.Type = BoFieldTypes.db_Alpha;
                field.EditSize = 50;
                Assert.Equal(0, field.Add());
            }
            // Order 77 makes SOS-A; sales orders 801 and 802 are the order's, 803 is not.
            Sql("DELETE FROM \"@DORBEFEN_OMOR\" WHERE \"DocEntry\" = 77");
            Sql("INSERT INTO \"@DORBEFEN_OMOR\" (\"DocEntry\", \"DocNum\", \"U_ItemCode\") VALUES (77, 77, 'SOS-A')");
            // Lines are deleted before their headers. Only the document entries this test inserts
            // are cleared, so other rows in these tables stay.
            Sql("DELETE FROM \"RDR1\" WHERE \"DocEntry\" BETWEEN 801 AND 803");
            Sql("DELETE FROM \"ORDR\" WHERE \"DocEntry\" BETWEEN 801 AND 803");
            Sql("INSERT INTO \"ORDR\" (\"DocEntry\", \"DocNum\") VALUES (801, 5001), (802, 5002), (803, 5003)");
            Sql("INSERT INTO \"RDR1\" (\"DocEntry\", \"LineNum\", \"VisOrder\", \"ItemCode\", \"Dscription\", \"InvQty\", \"WhsCode\") VALUES " +
                "(801, 0, 0, 'SOS-A', 'Product A', 5, '01'), (801, 1, 1, 'SOS-B', 'Product B', 2, '01'), (801, 3, 2, 'SOS-A', 'Product A', 1, '02'), " +
                "(802, 0, 0, 'SOS-A', 'Product A', 4, '01'), (803, 0, 0, 'SOS-A', 'Product A', 9, '01')");
        }

        static void Sql(string sql)
        {
            using (var connection = new NpgsqlConnection(Connection))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                    command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            company.Disconnect();
        }

        [Fact]
        public void TheOrdersLinesOfTheManufacturedItemAreListed()
        {
            var api = new Gui.SboGuiApi();
            api.Connect("0");
            ConnectionHolder.Application = api.GetApplication();
            Assembly ui = Assembly.Load("CylaLia.ProcessForce.UI");
            EventRegisterHelper.Register();
            ItemEventRegister.RegisterAllEvents();

            // The manufacturing order's screen hands over its sales orders and its form before it
            // opens the selector.
            Type transferer = ui.GetType("CylaLia.ProcessForce.UI.Events.Helpers.SalesOrdersDataTransferer");
            // Add is static and non-public, so both binding flags are needed. Its arguments are
            // the form uid, the manufacturing order's DocEntry (77), and a sales order's DocEntry
            // and DocNum.
            MethodInfo add = transferer.GetMethod("Add", BindingFlags.Static | BindingFlags.NonPublic);
            add.Invoke(null, new object[] { "MORF", 77, 801, 5001 });
            add.Invoke(null, new object[] { "MORF", 77, 802, 5002 });
            // The same uid, MORF, is set as the order's form. The field is public and static, so
            // SetValue takes a null target.
            transferer.GetField("ManufacturingOrderFormUid").SetValue(null, "MORF");

            Gui.Form form = FormDispatcher.Dispatch("morSalOrd1").LoadForm();

            var matrix = (Gui.Matrix)form.Items.Item("data").Specific;
            var rows = new List<string>();
            // Matrix rows are numbered from 1, so the loop runs from 1 to RowCount inclusive.
            for (int row = 1; row <= matrix.RowCount; row++)
            {
                var cells = new List<string>();
                foreach (string column in new[] { "rowNoCol", "docEntCol", "docNoCol", "lineNoCol", "salesLn", "itmCodCol", "itmQtyCol", "whsCodCol" })
                {
                    string value = ((Gui.EditText)matrix.Columns.Item(column).Cells.Item(row).Specific).Value;
                    // The quantity as the selector's select button reads it (invariant number).
                    if (column == "itmQtyCol") value = double.Parse(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    cells.Add(value);
                }
                rows.Add(string.Join(" ", cells));
            }
            Assert.Equal(new[] { "1 801 5001 0 1 SOS-A 5 01", "2 801 5001 3 3 SOS-A 1 02", "3 802 5002 0 1 SOS-A 4 01" }, rows);
        }
    }
}
