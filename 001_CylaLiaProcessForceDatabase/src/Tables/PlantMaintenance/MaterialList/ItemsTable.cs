/*
 * Defines the item lines table for a material list, a master-data lines table that
 * MaterialListTable names as its child in SetChildTables. CreateFieldsForTable builds seven
 * columns for item, revision, description, quantity, unit, warehouse and issue type.
 * CreateUDOTable wraps them, with an empty key list, in a UDOTable registered under the name and
 * object code the base supplies. Its TableInstall argument is 2, while the MaterialListTable
 * header carries none.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaterialList
{
    [TableInstall(2)]
    public partial class ItemsTable : UDOManager
    {
        public ItemsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            // The master-data-lines type matches the bott_MasterData type of the MaterialListTable
            // header. A document-lines table could not hang under a master-data header.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanFind = SAPbobsCOM.BoYesNoEnum.tNO,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCancel = SAPbobsCOM.BoYesNoEnum.tNO,
                CanDelete = SAPbobsCOM.BoYesNoEnum.tYES,
                CanClose = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO,
                CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AMLT1"
            };

            return udoTable;
        }

        /// <summary>
        /// Empty because the item lines have no child tables of their own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Codes are stored as plain alphanumeric text. No field is bound to a lookup, so the
        /// values are not checked against item or warehouse master data here.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // ItemCode
            var field_ItemCode = new UDOTableField();
            field_ItemCode.SetName("ItemCode");
            field_ItemCode.SetDescription("Item Code");
            field_ItemCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_ItemCode.SetEditSize(50);
            fields.Add(field_ItemCode);

            // RevisionCode
            var field_RevisionCode = new UDOTableField();
            field_RevisionCode.SetName("RevisionCode");
            field_RevisionCode.SetDescription("Revision Code");
            field_RevisionCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_RevisionCode.SetEditSize(50);
            fields.Add(field_RevisionCode);

            // Description
            var field_Description = new UDOTableField();
            field_Description.SetName("Description");
            field_Description.SetDescription("Description");
            field_Description.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_Description.SetEditSize(250);
            fields.Add(field_Description);

            // Quantity
            var field_Quantity = new UDOTableField();
            field_Quantity.SetName("Quantity");
            field_Quantity.SetDescription("Quantity");
            // Quantity is the only numeric column. The float type with the quantity subtype makes
            // it use the system's quantity precision instead of a fixed edit size.
            field_Quantity.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            field_Quantity.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(field_Quantity);

            // UoM
            var field_UoM = new UDOTableField();
            field_UoM.SetName("UoM");
            field_UoM.SetDescription("Unit of Measure");
            field_UoM.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_UoM.SetEditSize(50);
            fields.Add(field_UoM);

            // WhsCode
            var field_WhsCode = new UDOTableField();
            field_WhsCode.SetName("WhsCode");
            field_WhsCode.SetDescription("Warehouse Code");
            field_WhsCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Warehouse codes are capped at 20 characters, shorter than the 50 used for item and
            // revision codes.
            field_WhsCode.SetEditSize(20);
            fields.Add(field_WhsCode);

            // IssueType
            var field_IssueType = new UDOTableField();
            field_IssueType.SetName("IssueType");
            field_IssueType.SetDescription("Issue Type");
            field_IssueType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // IssueType is the shortest field, at 15 characters.
            field_IssueType.SetEditSize(15);
            fields.Add(field_IssueType);

            return fields;
        }

        /// <summary>
        /// No key is declared, so the same ItemCode may appear on several lines of one list.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
