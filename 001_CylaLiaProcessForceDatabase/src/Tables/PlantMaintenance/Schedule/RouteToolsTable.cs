/*
 * Declares the route tools table, a master-data-lines user table registered as a UDO. Overrides of
 * UDOManager hooks assemble eleven fields and an empty key list into a UDOTable named by the
 * inherited TableName. Only logging and deletion are enabled, and no child tables are attached.
 * Its rows hold item and MI references with names, a serial number, a description, hours,
 * quantity, total hours and an MO code.
 */
namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using SAPbobsCOM;

    [TableInstall(2)]
    public partial class RouteToolsTable : UDOManager
    {
        /// <summary>
        /// Forwards the connection to the base class; the tools table stores nothing itself.
        /// </summary>
        public RouteToolsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.CreateFieldsForTable();
            // Same table type and constructor shape as the other route tables, with the field list
            // built just above.
            var table = new UDOTable(
                fields,
                this.TableName,
                this.TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                this.CreateKeysCollection());
            // The UDO name matches the table name; the code is the inherited ObjectCode.
            table.RegisteredUDOName = this.TableName;
            table.RegisteredUDOCode = this.ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // A fixed archive table name unique to the tools table among the route tables.
            table.ArchiveTableName = "DORBEFEN_APMS8";

            return table;
        }

        /// <summary>
        /// Empty, so the tools table has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Fields are added in column order. Alpha fields carry edit sizes, while the numeric line
        /// number and the three float fields do not.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            var templateLineNo = new UDOTableField();
            templateLineNo.SetName("TemplateLineNo");
            templateLineNo.SetDescription("Template Line No.");
            templateLineNo.SetType(BoFieldTypes.db_Numeric);
            fields.Add(templateLineNo);

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            // ItemName here allows 200 characters, whereas the materials table allows 250 for the
            // same field name.
            var itemName = new UDOTableField();
            itemName.SetName("ItemName");
            itemName.SetDescription("Item Name");
            itemName.SetType(BoFieldTypes.db_Alpha);
            itemName.SetEditSize(200);
            fields.Add(itemName);

            var miCode = new UDOTableField();
            miCode.SetName("MICode");
            miCode.SetDescription("MI Code");
            miCode.SetType(BoFieldTypes.db_Alpha);
            miCode.SetEditSize(100);
            fields.Add(miCode);

            var miName = new UDOTableField();
            miName.SetName("MIName");
            miName.SetDescription("MI Name");
            miName.SetType(BoFieldTypes.db_Alpha);
            miName.SetEditSize(200);
            fields.Add(miName);

            // SerialNo is stored as text of up to 32 characters, so leading zeros and letters are
            // kept as entered.
            var serialNo = new UDOTableField();
            serialNo.SetName("SerialNo");
            serialNo.SetDescription("Serial No.");
            serialNo.SetType(BoFieldTypes.db_Alpha);
            serialNo.SetEditSize(32);
            fields.Add(serialNo);

            var description = new UDOTableField();
            description.SetName("Description");
            description.SetDescription("Description");
            description.SetType(BoFieldTypes.db_Alpha);
            description.SetEditSize(200);
            fields.Add(description);

            // Hours and TotalHours are floats with the measurement sub-type, while Quantity uses
            // the quantity sub-type. Nothing in this class derives TotalHours from the other two.
            var hours = new UDOTableField();
            hours.SetName("Hours");
            hours.SetDescription("Hours");
            hours.SetType(BoFieldTypes.db_Float);
            hours.SetSubType(BoFldSubTypes.st_Measurement);
            fields.Add(hours);

            var quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(quantity);

            var totalHours = new UDOTableField();
            totalHours.SetName("TotalHours");
            totalHours.SetDescription("TotalHours");
            totalHours.SetType(BoFieldTypes.db_Float);
            totalHours.SetSubType(BoFldSubTypes.st_Measurement);
            fields.Add(totalHours);

            // MO is a 100-character text field, the same size as ParentMO in the templates table.
            var mo = new UDOTableField();
            mo.SetName("MO");
            mo.SetDescription("MO");
            mo.SetType(BoFieldTypes.db_Alpha);
            mo.SetEditSize(100);
            fields.Add(mo);

            return fields;
        }

        /// <summary>
        /// Returns an empty list, leaving the tools table without user keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
