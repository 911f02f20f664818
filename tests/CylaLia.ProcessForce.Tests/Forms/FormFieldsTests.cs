using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CylaLia.ProcessForce.Tests.API;
using Npgsql;
using Xunit;

namespace CylaLia.ProcessForce.Tests.Forms
{
    /// <summary>
    /// Every form XML of 004 whose ObjectType is a UDO has an item or a matrix column bound to each user field of
    /// that UDO's header and child tables, as 001's table classes install them; but for the fields that stay out.
    /// </summary>
    public class FormFieldsTests
    {
        // Tables ("@TABLE") and fields ("@TABLE.U_Field", or "U_Field" in every table) that no item binds.
        private static readonly HashSet<string> StayOut = new HashSet<string>
        {
            // The line number the framework gives every lines table: the matrix's row number.
            "U_LineNum",
            // Edited on the business partner relations screen that the form's right-click menu opens, which hands
            // its lines back to the form's data source: a matrix bound to them would write over them.
            "@DORBEFEN_IPR2", "@DORBEFEN_TPR2", "@DORBEFEN_TPT2", "@DORBEFEN_QCT10", "@DORBEFEN_QCT11", "@DORBEFEN_TCL7",
            "@DORBEFEN_TCL8", "@DORBEFEN_IDT11",
            // Edited on screens of their own: the multiple test results of a QC test, the employees and reasons
            // of a time recording's line.
            "@DORBEFEN_QCT9", "@DORBEFEN_OTR2", "@DORBEFEN_OTR3", "@DORBEFEN_ATR2", "@DORBEFEN_ATR3",
            // Shown in matrices and grids bound to data tables that the screen's code fills from these tables and
            // copies back (checklist, route tasks and checkpoints, materials, tools; the BOMs of a substitute;
            // the certificates of an ingredient; the accounts of a resources accounting, a grid row an account;
            // the inventory lines of an item's details): a matrix bound to them would write over the copy.
            "@DORBEFEN_PMS3", "@DORBEFEN_PMS5", "@DORBEFEN_PMS6", "@DORBEFEN_PMS7", "@DORBEFEN_PMS8",
            "@DORBEFEN_MOT2", "@DORBEFEN_MOT7", "@DORBEFEN_MOT8", "@DORBEFEN_MOT9", "@DORBEFEN_MOT10",
            "@DORBEFEN_MTR2", "@DORBEFEN_MTR9", "@DORBEFEN_MTR10", "@DORBEFEN_MTR11", "@DORBEFEN_MTR12",
            "@DORBEFEN_SIT2", "@DORBEFEN_IMD3", "@DORBEFEN_IID5", "@DORBEFEN_RAC1", "@DORBEFEN_IDT13",
            // The same for a forecast's rows, an operation's resource properties, a routing's operation and resource
            // properties and resources, and an order's operation and resource properties and resources.
            "@DORBEFEN_MFC1", "@DORBEFEN_OPR3", "@DORBEFEN_RTG2", "@DORBEFEN_RTG3", "@DORBEFEN_RTG4",
            "@DORBEFEN_MOR13", "@DORBEFEN_MOR16", "@DORBEFEN_MOR17",
            // The same on the bill of materials technology screen for a bill's routing operations, their properties,
            // resources and resource properties, and its operations' inputs and outputs and their properties.
            "@DORBEFEN_BOM12", "@DORBEFEN_BOM13", "@DORBEFEN_BOM14", "@DORBEFEN_BOM15", "@DORBEFEN_BOM16", "@DORBEFEN_BOM17",
            // A bill's routings, edited with their operations on the technology screen that the bill's right-click menu
            // opens (its routings matrix binds them): on the bill's screen, which holds none of the operations, a matrix
            // bound to them would write the routings it read over the ones the technology screen saved since.
            "@DORBEFEN_BOM11",
            // Edited on screens of their own or written by the code: a pick document's picked batches and serials
            // (its selectors), their bins (the bin allocation screen) and the links between its lines; an order's
            // operation inputs and outputs and their properties (the operation binding screen), the times its time
            // recordings book and its operations' relations (the relations screen); a routing's operation relations.
            "@DORBEFEN_POR2", "@DORBEFEN_POR3", "@DORBEFEN_POR5", "@DORBEFEN_PRE2", "@DORBEFEN_PRE3", "@DORBEFEN_PRE4",
            "@DORBEFEN_MOR14", "@DORBEFEN_MOR15", "@DORBEFEN_MOR18", "@DORBEFEN_MOR20", "@DORBEFEN_RTG5",
            // A bill's operation relations (the relations screen of its technology screen's right-click menu).
            "@DORBEFEN_BOM20",
            // The order's and the bill's distribution rule boxes, which their initializers bind when several dimensions are in use.
            "@DORBEFEN_OMOR.U_OcrCode", "@DORBEFEN_OBOM.U_OcrCode",
            // Bound by the warehouse columns the item costing's initializer writes in place of its form's
            // markers (a link or a combo, as warehouse costing is on or off).
            "@DORBEFEN_ITC1.U_WhsCode", "@DORBEFEN_ITC2.U_WhsCode", "@DORBEFEN_ITC3.U_WhsCode", "@DORBEFEN_ITC5.U_WhsCode",
        };

        [Fact]
        public void EachUserFieldOfAFormsObjectHasAnItem()
        {
            const string database = "sbo_test_forms_object_fields";
            FreshDatabase.Make(database, "CylaLia.ProcessForce.Database.Tables").Disconnect();
            var tables = new Dictionary<string, List<string>>();
            var fields = new Dictionary<string, List<string>>();
            using (var db = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=" + database))
            {
                db.Open();
                Read(db, "SELECT \"Code\", '@' || \"TableName\" FROM \"OUDO\" UNION ALL SELECT \"Code\", '@' || \"TableName\" FROM \"UDO1\"", tables);
                Read(db, "SELECT \"TableID\", 'U_' || \"AliasID\" FROM \"CUFD\" WHERE \"TableID\" LIKE '@%'", fields);
            }
            var missing = new List<string>();
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UI", "Forms"), "*.xml", SearchOption.AllDirectories))
                foreach (XElement form in XDocument.Load(file).Descendants().Where(e => Name(e) == "form"))
                {
                    if (!tables.TryGetValue(Attr(form, "objecttype") ?? string.Empty, out var objectTables)) continue;
                    var bound = new HashSet<string>(form.Descendants().Where(e => Name(e) == "databind").Select(e => Attr(e, "table") + "." + Attr(e, "alias")));
                    foreach (string table in objectTables.Where(t => !StayOut.Contains(t) && fields.ContainsKey(t)))
                        missing.AddRange(fields[table].Where(f => !bound.Contains(table + "." + f) && !StayOut.Contains(f) && !StayOut.Contains(table + "." + f))
                            .Select(f => Path.GetFileName(file) + ": " + table + "." + f));
                }
            Assert.True(missing.Count == 0, string.Join("\n", missing));
        }

        private static void Read(NpgsqlConnection db, string sql, Dictionary<string, List<string>> into)
        {
            using (var command = new NpgsqlCommand(sql, db))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    if (!into.ContainsKey(reader.GetString(0))) into[reader.GetString(0)] = new List<string>();
                    into[reader.GetString(0)].Add(reader.GetString(1));
                }
        }

        private static string Name(XElement e) => e.Name.LocalName.ToLowerInvariant();

        private static string Attr(XElement e, string name) => e.Attributes().FirstOrDefault(a => a.Name.LocalName.ToLowerInvariant() == name)?.Value;
    }
}
