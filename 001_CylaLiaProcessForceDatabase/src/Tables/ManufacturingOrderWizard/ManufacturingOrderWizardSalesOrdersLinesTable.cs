/*
 * Defines the DORBEFEN_MOW1 user table of master-data lines, built the same way as the orders
 * table. CreateUDOTable gets its columns from CreateFieldsForTable, uses one string for the table
 * name and the registered UDO name and code, and turns on archiving into the inherited
 * ARCHIVE_TABLE_NAME, while SetChildTables adds nothing. The columns record a base reference
 * (entry, line, document number and type), the item and revision, inventory, open and selected
 * quantities, warehouse, CardCode, ship date and time, a two-value status and a project.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrderWizard
{
    [TableInstall]
    public class ManufacturingOrderWizardSalesOrdersLinesTable : UDOManager
    {
        public ManufacturingOrderWizardSalesOrdersLinesTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Fields are built before the UDOTable so it is constructed with its complete column list.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // Registered under DORBEFEN_MOW1, the name the planned orders table's neighbour code
            // refers to.
            var udoTable = new UDOTable(fields, "DORBEFEN_MOW1", TableDescription, BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOName = "DORBEFEN_MOW1";
            udoTable.RegisteredUDOCode = "DORBEFEN_MOW1";
            // Archiving uses the same inherited ARCHIVE_TABLE_NAME as the orders table.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return udoTable;
        }

        /// <summary>
        /// Left empty, so no child tables are declared.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds a new list on each call. Column names come from SetName, not from variable names,
        /// so the dueTime variable creates the DelTime column.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // BaseEntry, BaseLineNum and BaseDocNum are numeric with edit size 11, while BaseType
            // is text of up to 50 characters.
            var baseEntry = new UDOTableField();
            baseEntry.SetName("BaseEntry");
            baseEntry.SetDescription("Base Entry");
            baseEntry.SetType(BoFieldTypes.db_Numeric);
            baseEntry.SetEditSize(11);
            fields.Add(baseEntry);

            var baseLineNum = new UDOTableField();
            baseLineNum.SetName("BaseLineNum");
            baseLineNum.SetDescription("Base LineNum");
            baseLineNum.SetType(BoFieldTypes.db_Numeric);
            baseLineNum.SetEditSize(11);
            fields.Add(baseLineNum);

            var baseDocNum = new UDOTableField();
            baseDocNum.SetName("BaseDocNum");
            baseDocNum.SetDescription("Base DocNum");
            baseDocNum.SetType(BoFieldTypes.db_Numeric);
            baseDocNum.SetEditSize(11);
            fields.Add(baseDocNum);

            var baseType = new UDOTableField();
            baseType.SetName("BaseType");
            baseType.SetDescription("Base Type");
            baseType.SetEditSize(50);
            baseType.SetType(BoFieldTypes.db_Alpha);
            fields.Add(baseType);

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            var revision = new UDOTableField();
            revision.SetName("Revision");
            revision.SetDescription("Revision Code");
            revision.SetType(BoFieldTypes.db_Alpha);
            revision.SetEditSize(50);
            fields.Add(revision);

            // InvntQty, OpenInvntQty and SelectedQty are quantity-subtype floats stored
            // independently; nothing in this definition ties SelectedQty to OpenInvntQty.
            var invntQty = new UDOTableField();
            invntQty.SetName("InvntQty");
            invntQty.SetDescription("Invntory Qty");
            invntQty.SetType(BoFieldTypes.db_Float);
            invntQty.SetSubType(BoFldSubTypes.st_Quantity);
            invntQty.SetEditSize(11);
            fields.Add(invntQty);

            var openInvntQty = new UDOTableField();
            openInvntQty.SetName("OpenInvntQty");
            openInvntQty.SetDescription("Open Invntory Qty");
            openInvntQty.SetType(BoFieldTypes.db_Float);
            openInvntQty.SetSubType(BoFldSubTypes.st_Quantity);
            openInvntQty.SetEditSize(11);
            fields.Add(openInvntQty);

            var selectedQty = new UDOTableField();
            selectedQty.SetName("SelectedQty");
            selectedQty.SetDescription("Selected Qty");
            selectedQty.SetType(BoFieldTypes.db_Float);
            selectedQty.SetSubType(BoFldSubTypes.st_Quantity);
            selectedQty.SetEditSize(11);
            fields.Add(selectedQty);

            var whsCode = new UDOTableField();
            whsCode.SetName("WhsCode");
            whsCode.SetDescription("Warehouse Code");
            whsCode.SetType(BoFieldTypes.db_Alpha);
            whsCode.SetEditSize(50);
            fields.Add(whsCode);

            var cardCode = new UDOTableField();
            cardCode.SetName("CardCode");
            cardCode.SetDescription("CardCode");
            cardCode.SetType(BoFieldTypes.db_Alpha);
            cardCode.SetEditSize(50);
            fields.Add(cardCode);

            // ShipDate and DelTime set no edit size. DelTime is date-typed with the time subtype
            // and, unlike several time fields in the orders table, sets no default.
            var shipDate = new UDOTableField();
            shipDate.SetName("ShipDate");
            shipDate.SetDescription("ShipDate");
            shipDate.SetType(BoFieldTypes.db_Date);
            fields.Add(shipDate);

            var dueTime = new UDOTableField();
            dueTime.SetName("DelTime");
            dueTime.SetDescription("DelTime");
            dueTime.SetType(BoFieldTypes.db_Date);
            dueTime.SetSubType(BoFldSubTypes.st_Time);
            fields.Add(dueTime);

            // Status holds one letter: "O", described as Open, or "C", described as Closed. The
            // codes are assigned as a new dictionary.
            var Status = new UDOTableField();
            Status.SetName("Status");
            Status.SetDescription("Status");
            Status.SetType(BoFieldTypes.db_Alpha);
            Status.SetEditSize(1);
            Status.ValidValuesMD = new Dictionary<string, string>()
            { {"O","Open"}, {"C","Closed" } };
            fields.Add(Status);

            // Project allows 50 characters here, against 20 in the orders table.
            var project = new UDOTableField();
            project.SetName("Project");
            project.SetDescription("Project");
            project.SetType(BoFieldTypes.db_Alpha);
            project.SetEditSize(50);
            fields.Add(project);

            return fields;
        }
    }
}
