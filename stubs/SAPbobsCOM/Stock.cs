// Stand-in for the ERP's DI API (SAPbobsCOM): what adding an inventory document does to stock:
// the quantities in warehouse (OITW, OITM), the batches (OBTN, quantities OBTQ) and serial numbers
// (OSRN, quantities OSRQ) given on its lines, and the inventory transaction log (OITL/ITL1).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SAPbobsCOM
{
    internal static class Stock
    {
        /// <summary>+1: the document brings stock in, -1: takes it out; 0: no stock effect. A stock
        /// transfer takes out of the line's from-warehouse and brings into its warehouse. An invoice
        /// or credit memo line based on the delivery, receipt or return that moved the stock does
        /// not move it again.</summary>
        private static int Direction(string objType)
        {
            switch (objType)
            {
                case "59": case "20": case "16": case "14": case "18": case "310000001": return 1;
                case "60": case "15": case "21": case "13": case "19": return -1;
                // Orders and every other type not listed fall here and change no quantity; in the
                // client a sales order raises the warehouse's committed quantity and a purchase
                // order its ordered quantity, which this stub never updates.
                default: return 0;
            }
        }

        internal static void Post(NpgsqlCommandFactory f, Company company, string headerTable, Dictionary<string, object> header, DiLines lines)
        {
            if (headerTable == "ODRF")
            {
                return;
            }
            string objType = RowValues.Get(header, "ObjType", string.Empty);
            bool transfer = objType == "67";
            int direction = Direction(objType);
            if (direction == 0 && !transfer)
            {
                return;
            }
            int docEntry = RowValues.Get(header, "DocEntry", 0);
            int docNum = RowValues.Get(header, "DocNum", 0);
            DateTime docDate = RowValues.Get(header, "DocDate", DateTime.Today);
            foreach (var row in lines.Rows)
            {
                string item = RowValues.Get(row, "ItemCode", string.Empty);
                if (item.Length == 0 || MovedByBase(objType, RowValues.Get(row, "BaseType", -1)))
                {
                    continue;
                }
                var itemRow = Sql.Rows(f, "SELECT \"InvntItem\", \"DfltWH\", \"ManBtchNum\", \"ManSerNum\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", item).FirstOrDefault();
                if (itemRow == null || Sql.Str(itemRow["InvntItem"]) != "Y")
                {
                    continue;
                }
                decimal qty = Convert.ToDecimal(RowValues.Get(row, "Quantity", 0d));
                string whs = RowValues.Get(row, "WhsCode", string.Empty);
                if (whs.Length == 0)
                {
                    whs = transfer ? RowValues.Get(header, "ToWhsCode", string.Empty) : Sql.Str(itemRow["DfltWH"]);
                }
                if (whs.Length == 0)
                {
                    throw new DiException(-5002, "No warehouse for item " + item);
                }
                int line = RowValues.Get(row, "LineNum", 0);
                var batches = Nested<BatchNumbers>(row, "BatchNumbers");
                var serials = Nested<SerialNumbers>(row, "SerialNumbers");
                if (Sql.Str(itemRow["ManBtchNum"]) == "Y" && (batches == null || !batches.Rows.Any()))
                {
                    throw new DiException(-5002, "Batch numbers are required for item " + item + " (line " + line + ")");
                }
                if (Sql.Str(itemRow["ManSerNum"]) == "Y" && (serials == null || !serials.Rows.Any()))
                {
                    throw new DiException(-5002, "Serial numbers are required for item " + item + " (line " + line + ")");
                }
                if (transfer)
                {
                    string from = RowValues.Get(row, "FromWhsCod", string.Empty);
                    if (from.Length == 0) from = RowValues.Get(header, "Filler", string.Empty);
                    if (from.Length == 0)
                    {
                        throw new DiException(-5002, "No from-warehouse for item " + item);
                    }
                    Move(f, company, objType, docEntry, docNum, docDate, line, item, from, -1, qty, batches, serials);
                    Move(f, company, objType, docEntry, docNum, docDate, line, item, whs, 1, qty, batches, serials);
                }
                else
                {
                    Move(f, company, objType, docEntry, docNum, docDate, line, item, whs, direction, qty, batches, serials);
                }
            }
        }

        private static bool MovedByBase(string objType, int baseType)
        {
            return (objType == "13" && baseType == 15) || (objType == "14" && baseType == 16)
                || (objType == "18" && baseType == 20) || (objType == "19" && baseType == 21);
        }

        private static T Nested<T>(Dictionary<string, object> row, string name) where T : DiLines
        {
            object v;
            return row.TryGetValue("\u0001" + name, out v) ? v as T : null;
        }

        private static void Move(NpgsqlCommandFactory f, Company company, string objType, int docEntry, int docNum, DateTime docDate, int line,
            string item, string whs, int sign, decimal qty, BatchNumbers batches, SerialNumbers serials)
        {
            if (f.Scalar("SELECT 1 FROM \"OWHS\" WHERE \"WhsCode\" = @p0", whs) == null)
            {
                throw new DiException(-5002, "Invalid warehouse: " + whs);
            }
            // Only the counted quantity moves here: no stock value, item cost or journal entry is
            // written, whereas the client values each receipt and issue and, under perpetual
            // inventory, posts it to the accounts.
            f.Execute("INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\") VALUES (@p0, @p1, @p2) "
                + "ON CONFLICT (\"ItemCode\", \"WhsCode\") DO UPDATE SET \"OnHand\" = \"OITW\".\"OnHand\" + @p2", item, whs, sign * qty);
            f.Execute("UPDATE \"OITM\" SET \"OnHand\" = \"OnHand\" + @p1 WHERE \"ItemCode\" = @p0", item, sign * qty);
            int log = DiRecord.NextKey(f, "OITL", "LogEntry");
            f.Execute("INSERT INTO \"OITL\" (\"LogEntry\", \"ItemCode\", \"DocEntry\", \"DocLine\", \"DocType\", \"DocNum\", \"DocQty\", \"DefinedQty\", \"LocCode\", \"LocType\", \"DocDate\") "
                + "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p6, @p7, 64, @p8)",
                log, item, docEntry, line, int.Parse(objType, CultureInfo.InvariantCulture), docNum, sign * qty, whs, docDate);
            foreach (var b in batches == null ? Enumerable.Empty<Dictionary<string, object>>() : batches.Rows)
            {
                string number = RowValues.Get(b, "BatchNumber", string.Empty);
                decimal q = Convert.ToDecimal(RowValues.Get(b, "Quantity", 0d));
                var batch = Sql.Rows(f, "SELECT \"AbsEntry\", \"SysNumber\" FROM \"OBTN\" WHERE \"ItemCode\" = @p0 AND \"DistNumber\" = @p1", item, number).FirstOrDefault();
                if (batch == null)
                {
                    // Taking out only needs the batch to exist for the item; its quantity in this
                    // warehouse is not checked, so OBTQ can fall below zero, while the client
                    // refuses to issue more than the batch holds in the warehouse it leaves.
                    if (sign < 0)
                    {
                        throw new DiException(-5002, "Batch " + number + " of item " + item + " does not exist");
                    }
                    int abs = DiRecord.NextKey(f, "OBTN", "AbsEntry");
                    int sys = Sql.Int(f.Scalar("SELECT COALESCE(MAX(\"SysNumber\"), 0) + 1 FROM \"OBTN\" WHERE \"ItemCode\" = @p0", item));
                    f.Execute("INSERT INTO \"OBTN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\", \"MnfSerial\", \"LotNumber\", \"ExpDate\", \"MnfDate\", \"InDate\", \"Location\", \"Notes\", \"CreateDate\", \"ItemName\") "
                        + "SELECT @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, \"ItemName\" FROM \"OITM\" WHERE \"ItemCode\" = @p1",
                        abs, item, sys, number, RowValues.Get(b, "ManufacturerSerialNumber", string.Empty), RowValues.Get(b, "InternalSerialNumber", string.Empty),
                        Date(b, "ExpiryDate"), Date(b, "ManufacturingDate"), Date(b, "AddmisionDate") ?? docDate, RowValues.Get(b, "Location", string.Empty),
                        RowValues.Get(b, "Notes", string.Empty), DateTime.Today);
                    // The batch's status and user fields given with it (the client's batch numbers screen).
                    var cols = new TableColumns(company, "OBTN");
                    var given = b.Keys.Where(k => (k == "Status" || k.StartsWith("U_")) && cols.Types.ContainsKey(k)).ToList();
                    if (given.Count > 0)
                        f.Execute("UPDATE \"OBTN\" SET " + string.Join(", ", given.Select((k, i) => Sql.Q(cols.Exact(k)) + " = @p" + (i + 1))) + " WHERE \"AbsEntry\" = @p0",
                            new object[] { abs }.Concat(given.Select(k => cols.ToDb(cols.Exact(k), b[k]))).ToArray());
                    batch = new Dictionary<string, object> { { "AbsEntry", abs }, { "SysNumber", sys } };
                }
                int absEntry = Sql.Int(batch["AbsEntry"]);
                int sysNumber = Sql.Int(batch["SysNumber"]);
                Quantity(f, "OBTQ", item, sysNumber, whs, absEntry, sign * q);
                f.Execute("INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\", \"Quantity\", \"MdAbsEntry\") VALUES (@p0, @p1, @p2, @p3, @p4)",
                    log, item, sysNumber, sign * q, absEntry);
            }
            foreach (var s in serials == null ? Enumerable.Empty<Dictionary<string, object>>() : serials.Rows)
            {
                string number = RowValues.Get(s, "InternalSerialNumber", string.Empty);
                int given = RowValues.Get(s, "SystemSerialNumber", 0);
                var serial = Sql.Rows(f, "SELECT \"AbsEntry\", \"SysNumber\" FROM \"OSRN\" WHERE \"ItemCode\" = @p0 AND (\"SysNumber\" = @p1 OR (@p1 = 0 AND \"DistNumber\" = @p2))",
                    item, given, number).FirstOrDefault();
                if (serial == null)
                {
                    // As with batches, an issue only needs the serial number to exist for the
                    // item; whether it is in this warehouse is not checked, so its OSRQ quantity
                    // there can reach -1, where the client accepts only a serial number available
                    // in that warehouse.
                    if (sign < 0)
                    {
                        throw new DiException(-5002, "Serial number " + (number.Length > 0 ? number : given.ToString(CultureInfo.InvariantCulture)) + " of item " + item + " does not exist");
                    }
                    int abs = DiRecord.NextKey(f, "OSRN", "AbsEntry");
                    int sys = Sql.Int(f.Scalar("SELECT COALESCE(MAX(\"SysNumber\"), 0) + 1 FROM \"OSRN\" WHERE \"ItemCode\" = @p0", item));
                    f.Execute("INSERT INTO \"OSRN\" (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"DistNumber\", \"MnfSerial\", \"LotNumber\", \"ExpDate\", \"MnfDate\", \"InDate\", \"Location\", \"Notes\", \"CreateDate\", \"ItemName\") "
                        + "SELECT @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, \"ItemName\" FROM \"OITM\" WHERE \"ItemCode\" = @p1",
                        abs, item, sys, number, RowValues.Get(s, "ManufacturerSerialNumber", string.Empty), RowValues.Get(s, "BatchID", string.Empty),
                        Date(s, "ExpiryDate"), Date(s, "ManufactureDate"), Date(s, "ReceptionDate") ?? docDate, RowValues.Get(s, "Location", string.Empty),
                        RowValues.Get(s, "Notes", string.Empty), DateTime.Today);
                    serial = new Dictionary<string, object> { { "AbsEntry", abs }, { "SysNumber", sys } };
                }
                int absEntry = Sql.Int(serial["AbsEntry"]);
                int sysNumber = Sql.Int(serial["SysNumber"]);
                Quantity(f, "OSRQ", item, sysNumber, whs, absEntry, sign);
                f.Execute("INSERT INTO \"ITL1\" (\"LogEntry\", \"ItemCode\", \"SysNumber\", \"Quantity\", \"MdAbsEntry\") VALUES (@p0, @p1, @p2, @p3, @p4)",
                    log, item, sysNumber, sign, absEntry);
            }
        }

        private static object Date(Dictionary<string, object> row, string name)
        {
            DateTime d = RowValues.Get(row, name, new DateTime(1899, 12, 30));
            return d.Year < 1900 ? null : (object)d;
        }

        private static void Quantity(NpgsqlCommandFactory f, string table, string item, int sysNumber, string whs, int md, decimal delta)
        {
            if (f.Execute("UPDATE " + Sql.Q(table) + " SET \"Quantity\" = \"Quantity\" + @p3 WHERE \"ItemCode\" = @p0 AND \"SysNumber\" = @p1 AND \"WhsCode\" = @p2",
                item, sysNumber, whs, delta) == 0)
            {
                f.Execute("INSERT INTO " + Sql.Q(table) + " (\"AbsEntry\", \"ItemCode\", \"SysNumber\", \"WhsCode\", \"Quantity\", \"MdAbsEntry\") "
                    + "VALUES ((SELECT COALESCE(MAX(\"AbsEntry\"), 0) + 1 FROM " + Sql.Q(table) + "), @p0, @p1, @p2, @p3, @p4)", item, sysNumber, whs, delta, md);
            }
        }
    }
}
