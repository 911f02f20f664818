/*
 * Defines the schema of a master-data-lines user table for route materials and the user-defined
 * object registered over it. Overrides of UDOManager hooks do the work. CreateUDOTable builds the
 * field list and an empty key list. It wraps them in a UDOTable under the inherited TableName and
 * TableDescription and chooses which object services are enabled. No child tables are attached,
 * and every route table in this folder carries the same TableInstall value, 2.
 */
namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using SAPbobsCOM;

    [TableInstall(2)]
    public partial class RouteMaterialsTable : UDOManager
    {
        /// <summary>
        /// The connection goes straight to UDOManager; this class keeps no state of its own.
        /// </summary>
        public RouteMaterialsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.CreateFieldsForTable();
            // bott_MasterDataLines makes this a lines table rather than a header, so its rows sit
            // under a master data record; the key list passed last is empty.
            var table = new UDOTable(
                fields,
                this.TableName,
                this.TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                this.CreateKeysCollection());
            // The UDO is registered under the same name as the table, and its code comes from the
            // inherited ObjectCode.
            table.RegisteredUDOName = this.TableName;
            table.RegisteredUDOCode = this.ObjectCode;
            // Only logging and deletion are enabled; find, archive, cancel, close, default form
            // generation and year transfer are all turned off.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // A fixed archive table name, different from the names the other route tables assign.
            table.ArchiveTableName = "DORBEFEN_APMS7";

            return table;
        }

        /// <summary>
        /// Left empty, so the materials table declares no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds eleven fields in the order they are added. Each alpha field gets an edit size
        /// that caps its text length, while the numeric and float fields get none.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // TemplateLineNo is a numeric column with no edit size; the tasks and tools tables
            // also declare this same name and type as their first field.
            var templateLineNo = new UDOTableField();
            templateLineNo.SetName("TemplateLineNo");
            templateLineNo.SetDescription("Template Line No.");
            templateLineNo.SetType(BoFieldTypes.db_Numeric);
            fields.Add(templateLineNo);

            var materialCode = new UDOTableField();
            materialCode.SetName("MaterialListCode");
            materialCode.SetDescription("Material List Code");
            materialCode.SetType(BoFieldTypes.db_Alpha);
            materialCode.SetEditSize(100);
            fields.Add(materialCode);

            var materialName = new UDOTableField();
            materialName.SetName("MaterialListDesc");
            materialName.SetDescription("Material List Description");
            materialName.SetType(BoFieldTypes.db_Alpha);
            materialName.SetEditSize(250);
            fields.Add(materialName);

            var materialClass = new UDOTableField();
            materialClass.SetName("MaterialListClass");
            materialClass.SetDescription("Material List Class Code");
            materialClass.SetType(BoFieldTypes.db_Alpha);
            materialClass.SetEditSize(100);
            fields.Add(materialClass);

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            var revisionCode = new UDOTableField();
            revisionCode.SetName("RevisionCode");
            revisionCode.SetDescription("Revision Code");
            revisionCode.SetType(BoFieldTypes.db_Alpha);
            revisionCode.SetEditSize(50);
            fields.Add(revisionCode);

            var itemName = new UDOTableField();
            itemName.SetName("ItemName");
            itemName.SetDescription("Item Name");
            itemName.SetType(BoFieldTypes.db_Alpha);
            itemName.SetEditSize(250);
            fields.Add(itemName);

            // Quantity is a float given the quantity sub-type instead of an edit size.
            var quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(quantity);

            var uom = new UDOTableField();
            uom.SetName("UoM");
            uom.SetDescription("Unit of Measure");
            uom.SetType(BoFieldTypes.db_Alpha);
            uom.SetEditSize(50);
            fields.Add(uom);

            var warehouse = new UDOTableField();
            warehouse.SetName("WhsCode");
            warehouse.SetDescription("Warehouse Code");
            warehouse.SetType(BoFieldTypes.db_Alpha);
            warehouse.SetEditSize(20);
            fields.Add(warehouse);

            // IssueType holds at most 15 characters and, unlike the Y/N flags in the templates
            // table, has no list of valid values, so any text up to that length fits.
            var issueType = new UDOTableField();
            issueType.SetName("IssueType");
            issueType.SetDescription("Issue Type");
            issueType.SetType(BoFieldTypes.db_Alpha);
            issueType.SetEditSize(15);
            fields.Add(issueType);

            return fields;
        }
        
        /// <summary>
        /// Returns a new empty list, so the table defines no user keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
