/*
 * Builds the schema for a master-data lines table of group rows. It has the same field layout as
 * the classifications table, except that the code column is named GrpCode. CreateFields returns
 * twelve field definitions: a 20-character code, four date fields and seven one-character Alpha
 * fields. CreateUDOTable registers the list under ROW_TABLE_NAME and ROW_TABLE_DEFAULT_CODE and
 * enables archiving into ARCHIVE_TABLE_NAME. SetChildTables adds no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetailsGroupsTable : UDOManager
    {
        public ItemDetailsGroupsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFields();
            // The table name and registered UDO name both come from ROW_TABLE_NAME, so they always
            // match.
            IUDOTable result = new UDOTable(fields, ROW_TABLE_NAME, ROW_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterDataLines);
            result.RegisteredUDOName = ROW_TABLE_NAME;
            result.RegisteredUDOCode = ROW_TABLE_DEFAULT_CODE;
            // Archiving is enabled together with the archive table name on the next line; change
            // both together.
            result.CanArchive = BoYesNoEnum.tYES;
            result.ArchiveTableName = ARCHIVE_TABLE_NAME;

            return result;
        }

        /// <summary>
        /// Fields are added in a fixed order and passed to UDOTable in that order, each with a
        /// name, description, type and edit size.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            var result = new List<IUDOField>();

            // Code
            IUDOField clsCodeField = new UDOTableField();
            // The column identifier is GrpCode; the variable name and the description text are
            // labels only and do not affect the schema.
            clsCodeField.SetName("GrpCode");
            clsCodeField.SetDescription("ClassificationCode");
            clsCodeField.SetType(BoFieldTypes.db_Alpha);
            // FIELD_LENGTH_20 limits the group code to that many characters.
            clsCodeField.SetEditSize(FIELD_LENGTH_20);
            result.Add(clsCodeField);

            // From Date
            IUDOField fromDateField = new UDOTableField();
            fromDateField.SetName("FromDate");
            fromDateField.SetDescription("From Date");
            fromDateField.SetType(BoFieldTypes.db_Date);
            // These date fields carry an edit size of FIELD_LENGTH_10, as in the classifications
            // table.
            fromDateField.SetEditSize(FIELD_LENGTH_10);
            result.Add(fromDateField);

            // To Date
            IUDOField toDateField = new UDOTableField();
            toDateField.SetName("ToDate");
            toDateField.SetDescription("To Date");
            toDateField.SetType(BoFieldTypes.db_Date);
            toDateField.SetEditSize(FIELD_LENGTH_10);
            result.Add(toDateField);

            // Add Date
            IUDOField addDateField = new UDOTableField();
            addDateField.SetName("AddDate");
            addDateField.SetDescription("Add Date");
            addDateField.SetType(BoFieldTypes.db_Date);
            addDateField.SetEditSize(FIELD_LENGTH_10);
            result.Add(addDateField);

            // UpdateDate
            IUDOField updateDateField = new UDOTableField();
            updateDateField.SetName("UpdateDate");
            updateDateField.SetDescription("Update Date");
            updateDateField.SetType(BoFieldTypes.db_Date);
            updateDateField.SetEditSize(FIELD_LENGTH_10);
            result.Add(updateDateField);

            //Production Orders
            IUDOField prodOrdersField = new UDOTableField();
            prodOrdersField.SetName("ProdOrders");
            prodOrdersField.SetDescription("Production Orders");
            prodOrdersField.SetType(BoFieldTypes.db_Alpha);
            // This and the six fields after it are one-character Alpha columns sized by
            // FIELD_LENGTH_01.
            prodOrdersField.SetEditSize(FIELD_LENGTH_01);
            result.Add(prodOrdersField);

            //Shipment Documentation
            IUDOField shipDocField = new UDOTableField();
            shipDocField.SetName("ShipDoc");
            shipDocField.SetDescription("Shipment Documentation");
            shipDocField.SetType(BoFieldTypes.db_Alpha);
            shipDocField.SetEditSize(FIELD_LENGTH_01);
            result.Add(shipDocField);

            //Pick List
            IUDOField pickListsField = new UDOTableField();
            pickListsField.SetName("PickLists");
            pickListsField.SetDescription("Pick Lists");
            pickListsField.SetType(BoFieldTypes.db_Alpha);
            pickListsField.SetEditSize(FIELD_LENGTH_01);
            result.Add(pickListsField);

            //MSDS
            IUDOField msdsField = new UDOTableField();
            msdsField.SetName("MSDS");
            msdsField.SetDescription("MSDS");
            msdsField.SetType(BoFieldTypes.db_Alpha);
            msdsField.SetEditSize(FIELD_LENGTH_01);
            result.Add(msdsField);

            //Purchase Orders
            IUDOField purchOrdersField = new UDOTableField();
            purchOrdersField.SetName("PurOrders");
            // Only the label is set by SetDescription; PurOrders is the name other code uses.
            purchOrdersField.SetDescription("Pichase Orders");
            purchOrdersField.SetType(BoFieldTypes.db_Alpha);
            purchOrdersField.SetEditSize(FIELD_LENGTH_01);
            result.Add(purchOrdersField);

            //Returns
            IUDOField returnsField = new UDOTableField();
            returnsField.SetName("Returns");
            returnsField.SetDescription("Returns");
            returnsField.SetType(BoFieldTypes.db_Alpha);
            returnsField.SetEditSize(FIELD_LENGTH_01);
            result.Add(returnsField);

            //Other
            IUDOField otherField = new UDOTableField();
            otherField.SetName("Other");
            otherField.SetDescription("Other");
            otherField.SetType(BoFieldTypes.db_Alpha);
            otherField.SetEditSize(FIELD_LENGTH_01);
            result.Add(otherField);

            return result;
        }

        /// <summary>
        /// Empty override, so no child tables are attached to this lines table.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
