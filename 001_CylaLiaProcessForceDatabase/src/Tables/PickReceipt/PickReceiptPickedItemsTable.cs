/*
 * Describes the schema of a document-lines user table of picked items for a pick receipt. Its
 * fields cover item code and revision, serial and batch numbers, quantity, a receipted flag,
 * licence-plate data, batch dates and statuses, notes, origin, location and a required-items line
 * number. CreateUDOTable builds the field list through CreateFieldsForTable and wraps it in a
 * UDOTable with the class's TableName, TableDescription and ObjectCode. Archiving is enabled with
 * a fixed archive table name. Unlike the bin allocations table, no find columns or indexes are
 * supplied, and no child tables are registered.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PickReceipt
{
    [TableInstall]
    public partial class PickReceiptPickedItemsTable : UDOManager
    {
        /// <summary>
        /// Hands the connection straight to the base class; no state is kept here.
        /// </summary>
        public PickReceiptPickedItemsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> Fields = CreateFieldsForTable();
            // The four-argument overload takes only fields, name, description and table type, so
            // this table gets no find columns or indexes.
            IUDOTable UDOTable = new UDOTable(Fields,
                                              TableName,
                                              TableDescription,
                                              SAPbobsCOM.BoUTBTableType.bott_DocumentLines);
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.RegisteredUDOCode = ObjectCode;
            // Archiving is switched on with a literal archive table name rather than the class's
            // ArchiveTableName, and no other capability flag is set here, so the rest keep the
            // UDOTable's own values.
            UDOTable.CanArchive = BoYesNoEnum.tYES;
            UDOTable.ArchiveTableName = "DORBEFEN_APRE2";

            return UDOTable;
        }

        /// <summary>
        /// Nothing is added, so the object has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }


        /// <summary>
        /// Builds the ordered field list. Each field is created and given a name, which the
        /// database stores with the U_ prefix, plus a description and a type. Some fields also get
        /// a subtype or an edit size. Each is then appended, so the list order is the order in
        /// which fields are handed to UDOTable.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> Fields = new List<IUDOField>();

            // An alphanumeric field of up to 50 characters for the item code.
            IUDOField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            Fields.Add(ItemCode);

            IUDOField LicPlateItemCode = new UDOTableField();
            LicPlateItemCode.SetName("LicPlateItemCode");
            LicPlateItemCode.SetDescription("License Plate's Item Code");
            LicPlateItemCode.SetType(BoFieldTypes.db_Numeric);
            LicPlateItemCode.SetEditSize(10);
            Fields.Add(LicPlateItemCode);

            // The revision is text of up to 20 characters with an explicit empty subtype.
            IUDOField Revision = new UDOTableField();
            Revision.SetName("Revision");
            Revision.SetDescription("Item Revision");
            Revision.SetType(BoFieldTypes.db_Alpha);
            Revision.SetSubType(BoFldSubTypes.st_None);
            Revision.SetEditSize(20);
            Fields.Add(Revision);

            // The serial-number group starts here: a numeric system number of edit size 11,
            // followed by three 32-character text fields for the internal, manufacturer and batch
            // identifiers.
            IUDOField SnSysNumber = new UDOTableField();
            SnSysNumber.SetName("SnSysNumber");
            SnSysNumber.SetDescription("System Serial Number");
            SnSysNumber.SetType(BoFieldTypes.db_Numeric);
            SnSysNumber.SetEditSize(11);
            Fields.Add(SnSysNumber);

            IUDOField SnDistNumber = new UDOTableField();
            SnDistNumber.SetName("SnDistNumber");
            SnDistNumber.SetDescription("Internal Serial Number");
            SnDistNumber.SetType(BoFieldTypes.db_Alpha);
            SnDistNumber.SetEditSize(32);
            Fields.Add(SnDistNumber);

            IUDOField SnMnfNumber = new UDOTableField();
            SnMnfNumber.SetName("SnMnfNumber");
            SnMnfNumber.SetDescription("Manufacturer Serial Number");
            SnMnfNumber.SetType(BoFieldTypes.db_Alpha);
            SnMnfNumber.SetEditSize(32);
            Fields.Add(SnMnfNumber);

            IUDOField SnLotNumber = new UDOTableField();
            SnLotNumber.SetName("SnLotNumber");
            SnLotNumber.SetDescription("Batch ID");
            SnLotNumber.SetType(BoFieldTypes.db_Alpha);
            SnLotNumber.SetEditSize(32);
            Fields.Add(SnLotNumber);

            // The batch-number group starts here; its text fields use 36 characters, wider than
            // the 32 used by the serial fields above.
            IUDOField BnDistNumber = new UDOTableField();
            BnDistNumber.SetName("BnDistNumber");
            BnDistNumber.SetDescription("Batch Number");
            BnDistNumber.SetType(BoFieldTypes.db_Alpha);
            BnDistNumber.SetEditSize(36);
            Fields.Add(BnDistNumber);

            // Quantity is a float with the quantity subtype, so it follows quantity precision; no
            // edit size is given for it.
            IUDOField Quantity = new UDOTableField();
            Quantity.SetName("Quantity");
            Quantity.SetDescription("Quantity");
            Quantity.SetType(BoFieldTypes.db_Float);
            Quantity.SetSubType(BoFldSubTypes.st_Quantity);
            Fields.Add(Quantity);

            // A one-character text field, room for a single flag code.
            IUDOField Receipted = new UDOTableField();
            Receipted.SetName("Receipted");
            Receipted.SetDescription("Receipted");
            Receipted.SetType(BoFieldTypes.db_Alpha);
            Receipted.SetEditSize(1);
            Fields.Add(Receipted);

            // Licence plate code and licence plate path are both limited to 8 characters.
            IUDOField LplCode = new UDOTableField();
            LplCode.SetName("LplCode");
            LplCode.SetDescription("License Plate Code");
            LplCode.SetType(BoFieldTypes.db_Alpha);
            LplCode.SetEditSize(8);
            Fields.Add(LplCode);

            IUDOField LplsPath = new UDOTableField();
            LplsPath.SetName("LplsPath");
            LplsPath.SetDescription("License Plate Path");
            LplsPath.SetType(BoFieldTypes.db_Alpha);
            LplsPath.SetEditSize(8);
            Fields.Add(LplsPath);

            UDOTableField BnMnfSerial = new UDOTableField();
            BnMnfSerial.SetName("BnMnfSerial");
            BnMnfSerial.SetDescription("Batch attribute 1");
            BnMnfSerial.SetType(BoFieldTypes.db_Alpha);
            BnMnfSerial.SetSubType(BoFldSubTypes.st_None);
            BnMnfSerial.SetEditSize(36);
            Fields.Add(BnMnfSerial);

            UDOTableField BnLotNumber = new UDOTableField();
            BnLotNumber.SetName("BnLotNumber");
            BnLotNumber.SetDescription("Batch attribute 2");
            BnLotNumber.SetType(BoFieldTypes.db_Alpha);
            BnLotNumber.SetSubType(BoFldSubTypes.st_None);
            BnLotNumber.SetEditSize(36);
            Fields.Add(BnLotNumber);

            // The batch dates from here on are plain date fields, declared without subtype or edit
            // size.
            UDOTableField BnInDate = new UDOTableField();
            BnInDate.SetName("BnInDate");
            BnInDate.SetDescription("Receipt date");
            BnInDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnInDate);

            UDOTableField BnMnfDate = new UDOTableField();
            BnMnfDate.SetName("BnMnfDate");
            BnMnfDate.SetDescription("Manufacturing date");
            BnMnfDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnMnfDate);

            UDOTableField BnExpDate = new UDOTableField();
            BnExpDate.SetName("BnExpDate");
            BnExpDate.SetDescription("Expiry date");
            BnExpDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnExpDate);

            UDOTableField BnWExpDate = new UDOTableField();
            BnWExpDate.SetName("BnWExpDate");
            BnWExpDate.SetDescription("Warning Expiry date");
            BnWExpDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnWExpDate);

            // Expiry time uses the date type with the time subtype, which is how the DI API
            // declares a time-of-day field.
            UDOTableField BnExpTime = new UDOTableField();
            BnExpTime.SetName("BnExpTime");
            BnExpTime.SetDescription("Expiry Time");
            BnExpTime.SetType(BoFieldTypes.db_Date);
            BnExpTime.SetSubType(BoFldSubTypes.st_Time);
            Fields.Add(BnExpTime);

            UDOTableField BnConsDate = new UDOTableField();
            BnConsDate.SetName("BnConsDate");
            BnConsDate.SetDescription("Consume Date");
            BnConsDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnConsDate);

            UDOTableField BnWConsDate = new UDOTableField();
            BnWConsDate.SetName("BnWConsDate");
            BnWConsDate.SetDescription("Warning Consume Date");
            BnWConsDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnWConsDate);

            // Batch status and batch QC status are both one-character codes.
            UDOTableField BnStatus = new UDOTableField();
            BnStatus.SetName("BnStatus");
            BnStatus.SetDescription("Batch Status");
            BnStatus.SetType(BoFieldTypes.db_Alpha);
            BnStatus.SetEditSize(1);
            Fields.Add(BnStatus);

            UDOTableField BnQCStatus = new UDOTableField();
            BnQCStatus.SetName("BnQCStatus");
            BnQCStatus.SetDescription("Batch QC Status");
            BnQCStatus.SetType(BoFieldTypes.db_Alpha);
            BnQCStatus.SetEditSize(1);
            Fields.Add(BnQCStatus);

            UDOTableField BnInspDate = new UDOTableField();
            BnInspDate.SetName("BnInspDate");
            BnInspDate.SetDescription("Inspection date");
            BnInspDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnInspDate);

            UDOTableField BnLInspDate = new UDOTableField();
            BnLInspDate.SetName("BnLInspDate");
            BnLInspDate.SetDescription("Last inspection date");
            BnLInspDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnLInspDate);

            UDOTableField BnNInspDate = new UDOTableField();
            BnNInspDate.SetName("BnNInspDate");
            BnNInspDate.SetDescription("Next inspection date");
            BnNInspDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BnNInspDate);

            // Memo fields such as batch notes and remarks hold long text and are declared without
            // an edit size.
            UDOTableField BnNotes = new UDOTableField();
            BnNotes.SetName("BnNotes");
            BnNotes.SetDescription("Batch Notes");
            BnNotes.SetType(BoFieldTypes.db_Memo);
            Fields.Add(BnNotes);

            UDOTableField SupNumber = new UDOTableField();
            SupNumber.SetName("SupNumber");
            SupNumber.SetDescription("Supplier Number");
            SupNumber.SetType(BoFieldTypes.db_Alpha);
            SupNumber.SetEditSize(36);
            Fields.Add(SupNumber);

            UDOTableField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            Fields.Add(Remarks);

            // Best-before date is another plain date field, separate from the batch expiry and
            // consume dates above.
            UDOTableField BestBefDate = new UDOTableField();
            BestBefDate.SetName("BestBefDate");
            BestBefDate.SetDescription("Best Before Date");
            BestBefDate.SetType(BoFieldTypes.db_Date);
            Fields.Add(BestBefDate);

            // Origin holds up to 30 characters and location up to 100.
            UDOTableField Origin = new UDOTableField();
            Origin.SetName("Origin");
            Origin.SetDescription("Country Code of Origin");
            Origin.SetType(BoFieldTypes.db_Alpha);
            Origin.SetEditSize(30);
            Fields.Add(Origin);

            UDOTableField Location = new UDOTableField();
            Location.SetName("Location");
            Location.SetDescription("Location");
            Location.SetType(BoFieldTypes.db_Alpha);
            Location.SetEditSize(100);
            Fields.Add(Location);

            // A numeric line number of edit size 8 that, per its description, points at a line of
            // the required items.
            IUDOField ReqItmLn = new UDOTableField();
            ReqItmLn.SetName("ReqItmLn");
            ReqItmLn.SetDescription("Required Items Line");
            ReqItmLn.SetType(BoFieldTypes.db_Numeric);
            ReqItmLn.SetEditSize(8);
            Fields.Add(ReqItmLn);

            return Fields;
        }

    }
}
