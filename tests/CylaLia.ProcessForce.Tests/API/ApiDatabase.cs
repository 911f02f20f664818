/*
 * Creates and connects the company database that the API tests share, then installs the item
 * details and manufacturing order objects into it through the DI metadata objects. Prepare is the
 * entry point: under a lock it points the DI connection variable at this database, then either
 * re-registers the cached company or creates the database if it is absent, connects, registers the
 * connection and runs both installs. The installs can run again on an existing database: AddTable
 * reports whether it made a table, so fields are added only to new tables, and a UDO is removed
 * and rebuilt only when its child table count differs. Each DI Add or Remove result passes through
 * Check, which turns a nonzero code into an exception carrying the company's last error.
 */
using System;
using CylaLia.Core.Connection;
using Npgsql;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Tests.API
{
    /// <summary>
    /// The API tests' own company database (sbo_test_api): made when missing, connected through the
    /// DI stand-in and handed to the framework, with the item details UDO (header DORBEFEN_OIDT,
    /// revisions DORBEFEN_IDT1) set up through the DI metadata objects.
    /// </summary>
    internal static class ApiDatabase
    {
        private const string ConnectionString = "Host=127.0.0.1;Username=postgres;Database=sbo_test_api";
        /// <summary>
        /// Serialises Prepare, so concurrent callers cannot create, connect or install twice.
        /// </summary>
        private static readonly object Gate = new object();
        /// <summary>
        /// Set before the installs run, because AddTable, AddField and Check read it. It is cleared
        /// again if an install throws, so the next Prepare starts over.
        /// </summary>
        private static Company company;

        public static Company Prepare()
        {
            lock (Gate)
            {
                // Other test classes point the process at their own databases: point it back here.
                Environment.SetEnvironmentVariable("SBO_DI_CONNECTION", ConnectionString);
                // Reuse path: the framework is re-initialised with the cached company, since
                // another test class may have registered its own.
                if (company != null)
                {
                    ConnectionHolder.Initialize(null, company);
                    return company;
                }
                CreateDatabase();
                var connected = new Company();
                // A nonzero return means the connect failed, and GetLastErrorDescription supplies
                // the reason.
                if (connected.Connect() != 0)
                {
                    throw new InvalidOperationException("DI connect failed: " + connected.GetLastErrorDescription());
                }
                ConnectionHolder.Initialize(null, connected);
                company = connected;
                try
                {
                    InstallItemDetails();
                    InstallManufacturingOrder();
                }
                catch
                {
                    // Drops the cache before rethrowing, so a later Prepare reconnects and retries
                    // both installs.
                    company = null;
                    throw;
                }
                return connected;
            }
        }

        private static void CreateDatabase()
        {
            // Uses the maintenance database, because the target may not exist yet and CREATE
            // DATABASE cannot run inside it.
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=postgres;Database=postgres"))
            {
                connection.Open();
                using (var exists = new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", connection))
                {
                    exists.Parameters.AddWithValue("name", "sbo_test_api");
                    // ExecuteScalar returns null when pg_database has no row with that name, and
                    // only then is the database created.
                    if (exists.ExecuteScalar() != null)
                    {
                        return;
                    }
                }
                using (var create = new NpgsqlCommand("CREATE DATABASE sbo_test_api", connection))
                {
                    create.ExecuteNonQuery();
                }
            }
        }

        private static void InstallItemDetails()
        {
            // The bills of materials (by item and revision) that a revision's deletion looks up.
            if (AddTable("DORBEFEN_OBOM", "Bill of Materials", BoUTBTableType.bott_MasterData))
            {
                AddField("@DORBEFEN_OBOM", "ItemCode", 50);
                AddField("@DORBEFEN_OBOM", "Revision", 50);
            }
            // The revision matrix's costing and MRP default flags, added to a revisions table made before them.
            foreach (string flag in new[] { "IsCostingDefault", "IsMrpDefault" })
            {
                // Counts which of U_Code and U_<flag> already exist. For example, U_Code present
                // but U_IsMrpDefault absent gives a count of 1, so the flag is added. Both present
                // gives 2 and nothing is added. No table gives 0, and the table is then made
                // further down with both flags.
                Recordset columns = company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
                columns.DoQuery("SELECT \"column_name\" FROM information_schema.columns WHERE table_name = '@DORBEFEN_IDT1' AND column_name IN ('U_Code', 'U_" + flag + "')");
                if (columns.RecordCount == 1)
                    AddField("@DORBEFEN_IDT1", flag, 1);
            }
            UserObjectsMD udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
            if (udo.GetByKey("DORBEFEN_ItemDetails"))
            {
                // The 10 matches the length of the children array below, so an object with that
                // many child tables is left as it is.
                if (udo.ChildTables.Count == 10)
                {
                    return;
                }
                // Made by an earlier version with fewer child tables: made again.
                Check(udo.Remove(), "UDO DORBEFEN_ItemDetails removed");
            }
            // Each table and its fields are made only when the table is absent, so an existing
            // table keeps its fields unchanged.
            if (AddTable("DORBEFEN_OIDT", "Item Details", BoUTBTableType.bott_MasterData))
            {
                AddField("@DORBEFEN_OIDT", "ItemCode", 50);
            }
            if (AddTable("DORBEFEN_IDT1", "Item Details Revisions", BoUTBTableType.bott_MasterDataLines))
            {
                AddField("@DORBEFEN_IDT1", "Code", 50);
                AddField("@DORBEFEN_IDT1", "Description", 100);
                AddField("@DORBEFEN_IDT1", "ParentItemCode", 50);
                AddField("@DORBEFEN_IDT1", "Status", 3);
                AddField("@DORBEFEN_IDT1", "Default", 1);
                AddField("@DORBEFEN_IDT1", "Remarks", 254);
                AddField("@DORBEFEN_IDT1", "IsCostingDefault", 1);
                AddField("@DORBEFEN_IDT1", "IsMrpDefault", 1);
            }
            if (AddTable("DORBEFEN_IDT2", "Item Details Attachments", BoUTBTableType.bott_MasterDataLines))
            {
                AddField("@DORBEFEN_IDT2", "FullPath", 254);
                AddField("@DORBEFEN_IDT2", "AttPath", 254);
            }
            if (AddTable("DORBEFEN_IDT4", "Item Details Properties", BoUTBTableType.bott_MasterDataLines))
            {
                AddField("@DORBEFEN_IDT4", "PrpCode", 20);
                AddField("@DORBEFEN_IDT4", "WordCode", 20);
            }
            // Pairs of table name and its single 20-character code field. Each table's description
            // is its own name.
            foreach (string[] codeLines in new[] { new[] { "DORBEFEN_IDT3", "ClsCode" }, new[] { "DORBEFEN_IDT5", "GrpCode" }, new[] { "DORBEFEN_IDT6", "PhCode" }, new[] { "DORBEFEN_IDT7", "TxtCode" } })
            {
                if (AddTable(codeLines[0], codeLines[0], BoUTBTableType.bott_MasterDataLines))
                {
                    AddField("@" + codeLines[0], codeLines[1], 20);
                }
            }
            if (AddTable("DORBEFEN_IDT12", "Item Details Origins", BoUTBTableType.bott_MasterDataLines))
            {
                AddField("@DORBEFEN_IDT12", "CountryCode", 3);
            }
            if (AddTable("DORBEFEN_IDT11", "Item Details Prop. BusPart", BoUTBTableType.bott_MasterDataLines))
            {
                AddField("@DORBEFEN_IDT11", "CardCode", 15);
            }
            if (AddTable("DORBEFEN_IDT13", "Item Details Inventory", BoUTBTableType.bott_MasterDataLines))
            {
                AddField("@DORBEFEN_IDT13", "RevisionCode", 50);
                AddField("@DORBEFEN_IDT13", "WhsCode", 8);
            }

            // A new metadata object is taken, because the earlier one was loaded by GetByKey and
            // possibly removed.
            udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
            udo.Code = "DORBEFEN_ItemDetails";
            udo.Name = "DORBEFEN_OIDT";
            udo.TableName = "DORBEFEN_OIDT";
            udo.ObjectType = BoUDOObjType.boud_MasterData;
            udo.CanDelete = BoYesNoEnum.tYES;
            string[] children = { "DORBEFEN_IDT1", "DORBEFEN_IDT2", "DORBEFEN_IDT4", "DORBEFEN_IDT12", "DORBEFEN_IDT11", "DORBEFEN_IDT13", "DORBEFEN_IDT3", "DORBEFEN_IDT5", "DORBEFEN_IDT6", "DORBEFEN_IDT7" };
            // ChildTables starts with one entry: i = 0 fills it, and each later i first appends an
            // entry with Add and then names it. The ten names therefore take entries 0 to 9 in
            // array order.
            for (int i = 0; i < children.Length; i++)
            {
                if (i > 0)
                {
                    udo.ChildTables.Add();
                }
                udo.ChildTables.TableName = children[i];
            }
            Check(udo.Add(), "UDO DORBEFEN_ItemDetails");
        }

        private static void InstallManufacturingOrder()
        {
            // Fourteen document line tables. Their count is compared with an existing UDO's child
            // tables to decide whether it must be rebuilt.
            string[] children = { "DORBEFEN_MOR1", "DORBEFEN_MOR2", "DORBEFEN_MOR3", "DORBEFEN_MOR4", "DORBEFEN_MOR6", "DORBEFEN_MOR11", "DORBEFEN_MOR12", "DORBEFEN_MOR13", "DORBEFEN_MOR14", "DORBEFEN_MOR15", "DORBEFEN_MOR16", "DORBEFEN_MOR17", "DORBEFEN_MOR19", "DORBEFEN_MOR20" };
            UserObjectsMD udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
            if (udo.GetByKey("DORBEFEN_ManufacOrd"))
            {
                if (udo.ChildTables.Count == children.Length)
                {
                    return;
                }
                // Made by an earlier version with fewer child tables: made again.
                Check(udo.Remove(), "UDO DORBEFEN_ManufacOrd removed");
            }
            // The header is a document table, and each child is a document lines table with the
            // same ItemCode and Revision fields.
            if (AddTable("DORBEFEN_OMOR", "Manufacturing Order", BoUTBTableType.bott_Document))
            {
                AddField("@DORBEFEN_OMOR", "ItemCode", 50);
                AddField("@DORBEFEN_OMOR", "Revision", 20);
            }
            foreach (string child in children)
            {
                if (AddTable(child, child, BoUTBTableType.bott_DocumentLines))
                {
                    AddField("@" + child, "ItemCode", 50);
                    AddField("@" + child, "Revision", 20);
                }
            }

            udo = company.GetBusinessObject(BoObjectTypes.oUserObjectsMD) as UserObjectsMD;
            udo.Code = "DORBEFEN_ManufacOrd";
            udo.Name = "DORBEFEN_OMOR";
            udo.TableName = "DORBEFEN_OMOR";
            udo.ObjectType = BoUDOObjType.boud_Document;
            // Child tables are filled with the same add-then-name pattern as in the item details
            // object.
            for (int i = 0; i < children.Length; i++)
            {
                if (i > 0)
                {
                    udo.ChildTables.Add();
                }
                udo.ChildTables.TableName = children[i];
            }
            Check(udo.Add(), "UDO DORBEFEN_ManufacOrd");
        }

        /// <summary>
        /// Returns false without changes when GetByKey finds the table. A true result tells the
        /// caller to add the table's fields.
        /// </summary>
        private static bool AddTable(string name, string description, BoUTBTableType type)
        {
            UserTablesMD table = company.GetBusinessObject(BoObjectTypes.oUserTables) as UserTablesMD;
            if (table.GetByKey(name))
            {
                return false;
            }
            table.TableName = name;
            table.TableDescription = description;
            table.TableType = type;
            Check(table.Add(), "table " + name);
            return true;
        }

        /// <summary>
        /// Every field is alphanumeric, with its description equal to its name and size as the edit
        /// size. A failed Add throws through Check.
        /// </summary>
        private static void AddField(string table, string name, int size)
        {
            UserFieldsMD field = company.GetBusinessObject(BoObjectTypes.oUserFields) as UserFieldsMD;
            field.TableName = table;
            field.Name = name;
            field.Description = name;
            field.Type = BoFieldTypes.db_Alpha;
            field.EditSize = size;
            Check(field.Add(), "field " + table + "." + name);
        }

        /// <summary>
        /// Zero is success. Any other result throws, with the label naming the table, field or UDO
        /// involved.
        /// </summary>
        private static void Check(int result, string what)
        {
            if (result != 0)
            {
                throw new InvalidOperationException(what + ": " + company.GetLastErrorDescription());
            }
        }
    }
}
