/*
 * Defines the metadata for a user-defined lines table that lists materials, one per row. Each row
 * holds the material list and item references, a revision, maintainable item and serial or
 * equipment references, a quantity with its unit and warehouse, an issue type, hours, and a safety
 * flag. CreateUDOTable builds the column list through CreateFieldsForTable and gets an empty key
 * list from CreateKeysCollection. It combines them with the class's table name, description and
 * object code into a UDOTable, then sets the capability flags. Apart from the field list and the
 * archive name, the construction and flags are the same as in RouteChecklistTable and
 * RouteTasksTable.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    [TableInstall(2)]
    public partial class RouteMaterialsTable : UDOManager
    {
        /// <summary>
        /// Only hands the connection to UDOManager; the table metadata is produced later by
        /// CreateUDOTable.
        /// </summary>
        public RouteMaterialsTable(IUIDIConnection connection) : base(connection)
        {
        }

        #region "Create Table will create table with metadata"

        /// <summary>
        /// Both lists must exist before the UDOTable constructor runs. The flags are set afterwards
        /// on the instance that is returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldList = CreateFieldsForTable();

            // bott_MasterDataLines makes this, in the SAP Business One DI API, the lines table of
            // a master data object.
            IUDOTable udoTable = new UDOTable(fieldList, TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Logging and deletion are switched on. Find, archive, cancel, close, default form and
            // year transfer are switched off.
            udoTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanFind = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // This fixed archive name differs from the ones set in the other two route tables.
            udoTable.ArchiveTableName = "DORBEFEN_AMOT9";
            return udoTable;
        }

        /// <summary>
        /// No child tables are registered for this table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a new list of 18 fields in declaration order. Only Safety, the last one,
        /// declares valid values and a default; every other field starts empty.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldList = new List<IUDOField>();

            // A numeric field with no edit size set, so it keeps the UDOTableField default size.
            UDOTableField fTemplateLineNo = new UDOTableField();
            fTemplateLineNo.SetName("TemplateLineNo");
            fTemplateLineNo.SetDescription("Template Line No.");
            fTemplateLineNo.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            fieldList.Add(fTemplateLineNo);

            UDOTableField fMaterialListCode = new UDOTableField();
            fMaterialListCode.SetName("MaterialListCode");
            fMaterialListCode.SetDescription("Material List Code");
            fMaterialListCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMaterialListCode.SetEditSize(100);
            fieldList.Add(fMaterialListCode);

            UDOTableField fMaterialListDesc = new UDOTableField();
            fMaterialListDesc.SetName("MaterialListDesc");
            fMaterialListDesc.SetDescription("Material List Description");
            fMaterialListDesc.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMaterialListDesc.SetEditSize(250);
            fieldList.Add(fMaterialListDesc);

            UDOTableField fMaterialListClass = new UDOTableField();
            fMaterialListClass.SetName("MaterialListClass");
            fMaterialListClass.SetDescription("Material List Class Code");
            fMaterialListClass.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMaterialListClass.SetEditSize(100);
            fieldList.Add(fMaterialListClass);

            // Alpha sizes vary by field. For example, ItemCode and RevisionCode allow 50
            // characters, ItemName allows 200, and the list and MI codes allow 100. A value longer
            // than its size would not fit the column.
            UDOTableField fItemCode = new UDOTableField();
            fItemCode.SetName("ItemCode");
            fItemCode.SetDescription("Item Code");
            fItemCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fItemCode.SetEditSize(50);
            fieldList.Add(fItemCode);

            UDOTableField fItemName = new UDOTableField();
            fItemName.SetName("ItemName");
            fItemName.SetDescription("Item Name");
            fItemName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fItemName.SetEditSize(200);
            fieldList.Add(fItemName);

            UDOTableField fRevisionCode = new UDOTableField();
            fRevisionCode.SetName("RevisionCode");
            fRevisionCode.SetDescription("Revision Code");
            fRevisionCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fRevisionCode.SetEditSize(50);
            fieldList.Add(fRevisionCode);

            UDOTableField fMICode = new UDOTableField();
            fMICode.SetName("MICode");
            fMICode.SetDescription("MI Code");
            fMICode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMICode.SetEditSize(100);
            fieldList.Add(fMICode);

            UDOTableField fMIName = new UDOTableField();
            fMIName.SetName("MIName");
            fMIName.SetDescription("MI Name");
            fMIName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fMIName.SetEditSize(200);
            fieldList.Add(fMIName);

            // SerialNo allows 32 characters, while EquipmentCard, described as "Equipment
            // Card/Serial No.", allows 100. A value that fits the second field can be too long for
            // the first.
            UDOTableField fSerialNo = new UDOTableField();
            fSerialNo.SetName("SerialNo");
            fSerialNo.SetDescription("Serial No.");
            fSerialNo.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fSerialNo.SetEditSize(32);
            fieldList.Add(fSerialNo);

            UDOTableField fEquipmentCard = new UDOTableField();
            fEquipmentCard.SetName("EquipmentCard");
            fEquipmentCard.SetDescription("Equipment Card/Serial No.");
            fEquipmentCard.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fEquipmentCard.SetEditSize(100);
            fieldList.Add(fEquipmentCard);

            // A float with the quantity subtype. Unlike the alpha fields, it sets no edit size.
            UDOTableField fQuantity = new UDOTableField();
            fQuantity.SetName("Quantity");
            fQuantity.SetDescription("Quantity");
            fQuantity.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            fQuantity.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fieldList.Add(fQuantity);

            UDOTableField fUom = new UDOTableField();
            fUom.SetName("UoM");
            fUom.SetDescription("Unit of Measure");
            fUom.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fUom.SetEditSize(50);
            fieldList.Add(fUom);

            // The warehouse code is limited to 20 characters.
            UDOTableField fWhsCode = new UDOTableField();
            fWhsCode.SetName("WhsCode");
            fWhsCode.SetDescription("Warehouse Code");
            fWhsCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fWhsCode.SetEditSize(20);
            fieldList.Add(fWhsCode);

            // Issue type is free text of up to 15 characters with no valid values list, so this
            // metadata does not restrict it to a set of codes.
            UDOTableField fIssueType = new UDOTableField();
            fIssueType.SetName("IssueType");
            fIssueType.SetDescription("Issue Type");
            fIssueType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fIssueType.SetEditSize(15);
            fieldList.Add(fIssueType);

            // Hours and TotalHours are both floats with the measurement subtype. This metadata
            // does not link them, so nothing here keeps one in step with the other.
            UDOTableField fHours = new UDOTableField();
            fHours.SetName("Hours");
            fHours.SetDescription("Hours");
            fHours.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            fHours.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            fieldList.Add(fHours);

            UDOTableField fTotalHours = new UDOTableField();
            fTotalHours.SetName("TotalHours");
            fTotalHours.SetDescription("TotalHours");
            fTotalHours.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            fTotalHours.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Measurement);
            fieldList.Add(fTotalHours);

            // A Y/N flag that defaults to "N". Its size of 1 fits both codes.
            UDOTableField fSafety = new UDOTableField();
            fSafety.SetName("Safety");
            fSafety.SetDescription("Safety");
            fSafety.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fSafety.ValidValuesMD.Add("Y", "Yes");
            fSafety.ValidValuesMD.Add("N", "No");
            fSafety.SetEditSize(1);
            fSafety.DefaultValue = "N";
            fieldList.Add(fSafety);

            return fieldList;
        }

        /// <summary>
        /// Returns a new, empty list, so no keys are declared.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
        #endregion
    }
}
