/*
 * Defines the user table that stores the items actually picked for a pick order, as an SAP
 * Business One document-lines table; the pick order header table lists it among its child tables.
 * CreateUDOTable builds the field list through CreateFieldsForTable. It then wraps that list in a
 * bott_DocumentLines UDOTable, registers it under this class's TableName and ObjectCode, and turns
 * on archiving into its own archive table. SetChildTables adds nothing, so this table has no lines
 * of its own.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    [TableInstall]
    public partial class PickOrderPickedItemsTable : UDOManager
    {
        /// <summary>
        /// The connection is only handed to the base class; this class keeps no state of its own.
        /// </summary>
        public PickOrderPickedItemsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Overrides the base hook that supplies the table definition; the fields are built first
        /// because UDOTable takes them in its constructor.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsCollection = CreateFieldsForTable();
            // bott_DocumentLines makes this a lines table, which sits under a document table such
            // as the pick order header rather than standing alone.
            IUDOTable result = new UDOTable(fieldsCollection, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            // Name and code both come from TableName and ObjectCode, so changing either value
            // changes how the table is registered.
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.CanArchive = BoYesNoEnum.tYES;
            // Archived rows go to DORBEFEN_APOR2, while the required items, relations and header
            // tables use APOR1, APOR3 and APOR, so each table keeps its own archive target.
            result.ArchiveTableName = "DORBEFEN_APOR2";
            return result;
        }
        /// <summary>
        /// Left empty because a lines table declares no children.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Every field goes through the same steps in a fixed order: create, name, describe, type,
        /// size, then append. A new field needs all of these steps, or it keeps whatever
        /// UDOTableField holds when unset.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // For alpha fields EditSize is the maximum character count, so item codes here hold up
            // to 50 characters, the same width as ItemCode in the required items table.
            IUDOField itemCodeField = new UDOTableField();
            itemCodeField.SetName("ItemCode");
            itemCodeField.SetDescription("Item Code");
            itemCodeField.SetType(BoFieldTypes.db_Alpha);
            itemCodeField.SetEditSize(50);
            fields.Add(itemCodeField);

            // This one is numeric with 10 digits, so it stores a number rather than the
            // alphanumeric code held in ItemCode.
            IUDOField itemLplCode = new UDOTableField();
            itemLplCode.SetName("LicPlateItemCode");
            itemLplCode.SetDescription("License Plate's Item Code");
            itemLplCode.SetType(BoFieldTypes.db_Numeric);
            itemLplCode.SetEditSize(10);
            fields.Add(itemLplCode);

            IUDOField revisionField = new UDOTableField();
            revisionField.SetName("Revision");
            revisionField.SetDescription("Item Revision");
            revisionField.SetType(BoFieldTypes.db_Alpha);
            revisionField.SetSubType(BoFldSubTypes.st_None);
            revisionField.SetEditSize(20);
            fields.Add(revisionField);

            // BatchNo and BnDistNumber are both 36 characters wide, while the serial and lot
            // strings below are 32.
            IUDOField batchNoField = new UDOTableField();
            batchNoField.SetName("BatchNo");
            batchNoField.SetDescription("Batch No.");
            batchNoField.SetType(BoFieldTypes.db_Alpha);
            batchNoField.SetEditSize(36);
            fields.Add(batchNoField);

            IUDOField serialNoField = new UDOTableField();
            serialNoField.SetName("SerialNo");
            serialNoField.SetDescription("Serial No.");
            serialNoField.SetType(BoFieldTypes.db_Alpha);
            serialNoField.SetEditSize(32);
            fields.Add(serialNoField);

            // SnSysNumber is an 11-digit number, unlike the alphanumeric serial strings around it.
            IUDOField sysSerialNoField = new UDOTableField();
            sysSerialNoField.SetName("SnSysNumber");
            sysSerialNoField.SetDescription("System Serial Number");
            sysSerialNoField.SetType(BoFieldTypes.db_Numeric);
            sysSerialNoField.SetEditSize(11);
            fields.Add(sysSerialNoField);

            IUDOField internalSerialField = new UDOTableField();
            internalSerialField.SetName("SnDistNumber");
            internalSerialField.SetDescription("Internal Serial Number");
            internalSerialField.SetType(BoFieldTypes.db_Alpha);
            internalSerialField.SetEditSize(32);
            fields.Add(internalSerialField);

            IUDOField manufacturerSnField = new UDOTableField();
            manufacturerSnField.SetName("SnMnfNumber");
            manufacturerSnField.SetDescription("Manufacturer Serial Number");
            manufacturerSnField.SetType(BoFieldTypes.db_Alpha);
            manufacturerSnField.SetEditSize(32);
            fields.Add(manufacturerSnField);

            IUDOField batchCheckField = new UDOTableField();
            batchCheckField.SetName("SnLotNumber");
            batchCheckField.SetDescription("Batch ID");
            batchCheckField.SetType(BoFieldTypes.db_Alpha);
            batchCheckField.SetEditSize(32);
            fields.Add(batchCheckField);

            IUDOField batchNumberField = new UDOTableField();
            batchNumberField.SetName("BnDistNumber");
            batchNumberField.SetDescription("Batch Number");
            batchNumberField.SetType(BoFieldTypes.db_Alpha);
            batchNumberField.SetEditSize(36);
            fields.Add(batchNumberField);

            // A float with the quantity subtype and no edit size, so its decimal places follow the
            // company's quantity setting rather than a width set here.
            IUDOField quantityField = new UDOTableField();
            quantityField.SetName("Quantity");
            quantityField.SetDescription("Quantity");
            quantityField.SetType(BoFieldTypes.db_Float);
            quantityField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(quantityField);

            // A single-character flag with no default or valid values declared, so the code that
            // writes it decides which characters it holds.
            IUDOField issuedField = new UDOTableField();
            issuedField.SetName("Issued");
            issuedField.SetDescription("Issued");
            issuedField.SetType(BoFieldTypes.db_Alpha);
            issuedField.SetEditSize(1);
            fields.Add(issuedField);

            // LplCode and LplsPath are both capped at 8 characters.
            IUDOField lplCodePath = new UDOTableField();
            lplCodePath.SetName("LplCode");
            lplCodePath.SetDescription("License Plate Code");
            lplCodePath.SetType(BoFieldTypes.db_Alpha);
            lplCodePath.SetEditSize(8);
            fields.Add(lplCodePath);

            IUDOField lplsPath = new UDOTableField();
            lplsPath.SetName("LplsPath");
            lplsPath.SetDescription("License Plate Path");
            lplsPath.SetType(BoFieldTypes.db_Alpha);
            lplsPath.SetEditSize(8);
            fields.Add(lplsPath);

            // ReqItmLn holds an 8-digit line number only; no link to the required items table is
            // declared here.
            IUDOField reqItemLnField = new UDOTableField();
            reqItemLnField.SetName("ReqItmLn");
            reqItemLnField.SetDescription("Required Items Line");
            reqItemLnField.SetType(BoFieldTypes.db_Numeric);
            reqItemLnField.SetEditSize(8);
            fields.Add(reqItemLnField);

            return fields;
        }
    }
}
