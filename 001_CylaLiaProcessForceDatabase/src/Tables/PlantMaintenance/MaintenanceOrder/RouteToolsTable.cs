/*
 * Defines the columns and registration settings of a document-lines user table for tool rows. Each
 * row ties a maintenance order line number to item, revision, serial and equipment references, a
 * description, quantity, unit, warehouse, issue type, hours, an MO reference, a duration and a
 * safety flag. CreateUDOTable builds the field list with CreateFieldsForTable and passes it, with
 * an empty key list, into a bott_DocumentLines UDOTable. It then sets the registration and
 * capability flags on the result. TableName serves both as the physical table name and as the
 * registered object name, and ObjectCode supplies the object code.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class RouteToolsTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to the UDOManager base constructor and adds no setup of
        /// its own.
        /// </summary>
        public RouteToolsTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // Fields are built before construction because UDOTable receives the finished list.
            // bott_DocumentLines makes each row a line under a parent document.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines,
            CreateKeysCollection());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Only logging and deletion are enabled. Find, archive, cancel, close, year transfer
            // and the generated default form are all set to tNO.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tNO;

            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_AMTR12";

            return udoTable;
        }

        /// <summary>
        /// Empty override, so no child tables are registered under the tool lines.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns one field per column, in insertion order. Alphanumeric columns get an edit size
        /// as their maximum length. The numeric line number and the float columns rely on type and
        /// subtype, while the numeric Duration column also gets an edit size.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // Numeric column without an edit size, carrying the maintenance order line number that
            // a tool row belongs to.
            UDOTableField MainOrderLineNoField = new UDOTableField();
            MainOrderLineNoField.SetName("MainOrderLineNo");
            MainOrderLineNoField.SetDescription("Maintenance Order Line No.");
            MainOrderLineNoField.SetType(BoFieldTypes.db_Numeric);
            fields.Add(MainOrderLineNoField);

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

            // Free-text description of up to 250 characters.
            UDOTableField DescriptionField = new UDOTableField();
            DescriptionField.SetName("Description");
            DescriptionField.SetDescription("Description");
            DescriptionField.SetType(BoFieldTypes.db_Alpha);
            DescriptionField.SetEditSize(250);
            fields.Add(DescriptionField);


            UDOTableField QuantityField = new UDOTableField();
            QuantityField.SetName("Quantity");
            QuantityField.SetDescription("Quantity");
            QuantityField.SetType(BoFieldTypes.db_Float);
            // The Quantity subtype makes SAP Business One apply its quantity decimal settings to
            // this float.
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
            // Hours and TotalHours use the Measurement subtype, so their precision follows the
            // measurement setting rather than the quantity one.
            HoursField.SetSubType(BoFldSubTypes.st_Measurement);
            fields.Add(HoursField);

            UDOTableField TotalHoursField = new UDOTableField();
            TotalHoursField.SetName("TotalHours");
            TotalHoursField.SetDescription("TotalHours");
            TotalHoursField.SetType(BoFieldTypes.db_Float);
            TotalHoursField.SetSubType(BoFldSubTypes.st_Measurement);
            fields.Add(TotalHoursField);

            // Alphanumeric MO reference stored as text of up to 100 characters, not as a numeric
            // key.
            UDOTableField MOField = new UDOTableField();
            MOField.SetName("MO");
            MOField.SetDescription("MO");
            MOField.SetType(BoFieldTypes.db_Alpha);
            MOField.SetEditSize(100);
            fields.Add(MOField);

            // The stored column name is Duration, not MO Duration or the variable's name. Queries
            // and code that read this column must use the name passed to SetName.
            UDOTableField MODurationField = new UDOTableField();
            MODurationField.SetName("Duration");
            MODurationField.SetDescription("MO Duration");
            MODurationField.SetType(BoFieldTypes.db_Numeric);
            MODurationField.SetEditSize(11);
            fields.Add(MODurationField);

            // One-character flag restricted to Y or N by its valid values. The default N is among
            // them, so a new tool row starts as No.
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
        /// Returns an empty list, so no user-defined keys are declared for this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
