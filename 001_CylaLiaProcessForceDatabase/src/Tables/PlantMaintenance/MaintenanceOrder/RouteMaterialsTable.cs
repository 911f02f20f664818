/*
 * Defines the columns and registration settings of a document-lines user table whose rows pair a
 * maintenance order line number with material list, item, serial and equipment references,
 * quantity, unit, warehouse, issue type, hours and a safety flag. CreateUDOTable is the entry
 * point. It builds the column list with CreateFieldsForTable and passes it, with the empty list
 * from CreateKeysCollection, to a bott_DocumentLines UDOTable. It then sets registration and
 * capability flags on that instance. TableName, TableDescription and ObjectCode are not computed
 * here; TableName is used both as the table name and as the registered object name.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class RouteMaterialsTable : UDOManager
    {
        /// <summary>
        /// Adds nothing of its own beyond handing the connection to the UDOManager base
        /// constructor.
        /// </summary>
        public RouteMaterialsTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Steps run in a fixed order. The field list must exist before the UDOTable constructor,
        /// which takes it as an argument. The flags can only be set once that instance exists.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // bott_DocumentLines makes this a line table in SAP Business One, so its rows belong
            // to a parent document header rather than standing on their own.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines,
                    CreateKeysCollection());
            // The object is registered under the table's own name, paired with the ObjectCode of
            // this class.
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Of the capability flags, only logging and deletion are enabled. Find, archive,
            // cancel, close, year transfer and default form generation are all set to tNO.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tNO;

            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_AMTR11";

            return udoTable;
        }

        /// <summary>
        /// Empty override: this line table registers no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns one UDOTableField per column, in the order they are added. Every alphanumeric
        /// column gets an explicit edit size as its maximum length. The numeric and float columns
        /// set only a type, plus a subtype for the floats.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // Numeric column with no edit size set; it stores the number of the maintenance order
            // line that a material row belongs to.
            UDOTableField MainOrderLineNoField = new UDOTableField();
            MainOrderLineNoField.SetName("MainOrderLineNo");
            MainOrderLineNoField.SetDescription("Maintenance Order Line No.");
            MainOrderLineNoField.SetType(BoFieldTypes.db_Numeric);
            fields.Add(MainOrderLineNoField);

            UDOTableField MaterialListCodeField = new UDOTableField();
            MaterialListCodeField.SetName("MaterialListCode");
            MaterialListCodeField.SetDescription("Material List Code");
            MaterialListCodeField.SetType(BoFieldTypes.db_Alpha);
            MaterialListCodeField.SetEditSize(100);
            fields.Add(MaterialListCodeField);

            UDOTableField MaterialListDescField = new UDOTableField();
            MaterialListDescField.SetName("MaterialListDesc");
            MaterialListDescField.SetDescription("Material List Description");
            MaterialListDescField.SetType(BoFieldTypes.db_Alpha);
            MaterialListDescField.SetEditSize(250);
            fields.Add(MaterialListDescField);

            UDOTableField MaterialListClassField = new UDOTableField();
            MaterialListClassField.SetName("MaterialListClass");
            MaterialListClassField.SetDescription("Material List Class Code");
            MaterialListClassField.SetType(BoFieldTypes.db_Alpha);
            MaterialListClassField.SetEditSize(100);
            fields.Add(MaterialListClassField);

            // Item code is capped at 50 characters. Item name allows 200.
            UDOTableField ItemCodeField = new UDOTableField();
            ItemCodeField.SetName("ItemCode");
            ItemCodeField.SetDescription("Item Code");
            ItemCodeField.SetType(BoFieldTypes.db_Alpha);
            ItemCodeField.SetEditSize(50);
            fields.Add(ItemCodeField);


            UDOTableField ItemNameField = new UDOTableField();
            ItemNameField.SetName("ItemName");
            ItemNameField.SetDescription("Item Name");
            ItemNameField.SetType(BoFieldTypes.db_Alpha);
            ItemNameField.SetEditSize(200);
            fields.Add(ItemNameField);

            UDOTableField RevisionCodeField = new UDOTableField();
            RevisionCodeField.SetName("RevisionCode");
            RevisionCodeField.SetDescription("Revision Code");
            RevisionCodeField.SetType(BoFieldTypes.db_Alpha);
            RevisionCodeField.SetEditSize(50);
            fields.Add(RevisionCodeField);
            UDOTableField MICodeField = new UDOTableField();
            MICodeField.SetName("MICode");
            MICodeField.SetDescription("MI Code");
            MICodeField.SetType(BoFieldTypes.db_Alpha);
            MICodeField.SetEditSize(100);
            fields.Add(MICodeField);

            UDOTableField MINameField = new UDOTableField();
            MINameField.SetName("MIName");
            MINameField.SetDescription("MI Name");
            MINameField.SetType(BoFieldTypes.db_Alpha);
            MINameField.SetEditSize(200);
            fields.Add(MINameField);

            // Serial number is limited to 32 characters. The separate EquipmentCard column allows
            // 100.
            UDOTableField SerialNoField = new UDOTableField();
            SerialNoField.SetName("SerialNo");
            SerialNoField.SetDescription("Serial No.");
            SerialNoField.SetType(BoFieldTypes.db_Alpha);
            SerialNoField.SetEditSize(32);
            fields.Add(SerialNoField);

            UDOTableField EquipmentCardField = new UDOTableField();
            EquipmentCardField.SetName("EquipmentCard");
            EquipmentCardField.SetDescription("Equipment Card/Serial No.");
            EquipmentCardField.SetType(BoFieldTypes.db_Alpha);
            EquipmentCardField.SetEditSize(100);
            fields.Add(EquipmentCardField);

            UDOTableField QuantityField = new UDOTableField();
            QuantityField.SetName("Quantity");
            QuantityField.SetDescription("Quantity");
            // The Quantity subtype makes SAP Business One apply its quantity decimal settings to
            // this float column.
            QuantityField.SetType(BoFieldTypes.db_Float);
            QuantityField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(QuantityField);

            UDOTableField UoMField = new UDOTableField();
            UoMField.SetName("UoM");
            UoMField.SetDescription("Unit of Measure");
            UoMField.SetType(BoFieldTypes.db_Alpha);
            UoMField.SetEditSize(50);
            fields.Add(UoMField);

            UDOTableField WhsCodeField = new UDOTableField();
            WhsCodeField.SetName("WhsCode");
            WhsCodeField.SetDescription("Warehouse Code");
            WhsCodeField.SetType(BoFieldTypes.db_Alpha);
            WhsCodeField.SetEditSize(20);
            fields.Add(WhsCodeField);

            UDOTableField IssueTypeField = new UDOTableField();
            IssueTypeField.SetName("IssueType");
            IssueTypeField.SetDescription("Issue Type");
            IssueTypeField.SetType(BoFieldTypes.db_Alpha);
            IssueTypeField.SetEditSize(15);
            fields.Add(IssueTypeField);

            UDOTableField HoursField = new UDOTableField();
            HoursField.SetName("Hours");
            HoursField.SetDescription("Hours");
            HoursField.SetType(BoFieldTypes.db_Float);
            // Hours and TotalHours both use the Measurement subtype, so they follow measurement
            // precision rather than quantity precision.
            HoursField.SetSubType(BoFldSubTypes.st_Measurement);
            fields.Add(HoursField);

            UDOTableField TotalHoursField = new UDOTableField();
            TotalHoursField.SetName("TotalHours");
            TotalHoursField.SetDescription("TotalHours");
            TotalHoursField.SetType(BoFieldTypes.db_Float);
            TotalHoursField.SetSubType(BoFldSubTypes.st_Measurement);
            fields.Add(TotalHoursField);

            // One-character flag whose valid values restrict it to Y or N. The default N is one of
            // those values, so a new row starts as No unless Y is written.
            UDOTableField SafetyField = new UDOTableField();
            SafetyField.SetName("Safety");
            SafetyField.SetDescription("Safety");
            SafetyField.SetType(BoFieldTypes.db_Alpha);
            SafetyField.ValidValuesMD.Add("Y", "Yes");
            SafetyField.ValidValuesMD.Add("N", "No");
            SafetyField.SetEditSize(1);
            SafetyField.DefaultValue = "N";

            fields.Add(SafetyField);

            return fields;
        }


        /// <summary>
        /// Returns an empty list, so no user-defined keys or indexes are declared for this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
