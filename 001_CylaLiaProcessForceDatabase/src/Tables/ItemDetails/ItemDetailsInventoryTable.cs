/*
 * Builds the schema for a master-data lines table of stock levels. CreateFields gives three
 * 200-character Alpha code fields (parent item, revision, warehouse) and three quantity floats for
 * minimum, maximum and required stock. CreateKeys builds one key over the three code fields.
 * CreateUDOTable passes both lists to the keyed UDOTable constructor and registers the result
 * under the revision name and code constants. It also enables archiving into a fixed archive
 * table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetailsInventoryTable : UDOManager
    {
        public ItemDetailsInventoryTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFields();
            // This constructor overload takes the key list as a fifth argument, which the other
            // lines tables here do not pass.
            IUDOTable result = new UDOTable(fields, ROW_TABLE_REVISIONS_NAME, ROW_TABLE_REVISION_DESCRIPTION,
                                            BoUTBTableType.bott_MasterDataLines,
                                            CreateKeys());
            result.RegisteredUDOName = ROW_TABLE_REVISIONS_NAME;
            result.RegisteredUDOCode = ROW_TABLE_REVISION_DEFAULT_CODE;
            result.CanArchive = BoYesNoEnum.tYES;
            // The archive table name is a literal, not a constant, so it is changed only here.
            result.ArchiveTableName = "DORBEFEN_AIDT13";
            return result;
        }

        /// <summary>
        /// Builds one key named "Index" on ROW_TABLE_REVISIONS_NAME, combining ParentItemCode,
        /// RevisionCode and WhsCode in that order. These strings must match the names set in
        /// CreateFields, so renaming a field means updating the key too.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var result = new List<IUDOTableKey>();

            UDOTableKey key = new UDOTableKey("Index", ROW_TABLE_REVISIONS_NAME,
                                              "ParentItemCode", "RevisionCode", "WhsCode");
            result.Add(key);

            return result;
        }

        private List<IUDOField> CreateFields()
        {
            var result = new List<IUDOField>();

            IUDOField parentItemCodeField = new UDOTableField();
            parentItemCodeField.SetName("ParentItemCode");
            parentItemCodeField.SetDescription("Parent Item Code");
            // All three code columns share FIELD_LENGTH_200, and the key combines all three.
            parentItemCodeField.SetEditSize(FIELD_LENGTH_200);
            parentItemCodeField.SetType(BoFieldTypes.db_Alpha);
            result.Add(parentItemCodeField);

            IUDOField revisionCodeField = new UDOTableField();
            revisionCodeField.SetName("RevisionCode");
            revisionCodeField.SetDescription("Revision Code");
            revisionCodeField.SetEditSize(FIELD_LENGTH_200);
            revisionCodeField.SetType(BoFieldTypes.db_Alpha);
            result.Add(revisionCodeField);

            IUDOField whsCodeField = new UDOTableField();
            whsCodeField.SetName("WhsCode");
            whsCodeField.SetDescription("Warehouse Code");
            whsCodeField.SetEditSize(FIELD_LENGTH_200);
            whsCodeField.SetType(BoFieldTypes.db_Alpha);
            result.Add(whsCodeField);

            IUDOField minStockField = new UDOTableField();
            minStockField.SetName("MinStock");
            minStockField.SetDescription("Min Stock Quantity");
            // The stock quantities are floats with the quantity subtype and no edit size. The
            // definition sets no relation between MinStock, MaxStock and ReqStock.
            minStockField.SetType(BoFieldTypes.db_Float);
            minStockField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(minStockField);

            IUDOField maxStockField = new UDOTableField();
            maxStockField.SetName("MaxStock");
            maxStockField.SetDescription("Max Stock Quantity");
            maxStockField.SetType(BoFieldTypes.db_Float);
            maxStockField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(maxStockField);

            IUDOField requiredStockField = new UDOTableField();
            requiredStockField.SetName("ReqStock");
            requiredStockField.SetDescription("Required Stock Quantity");
            requiredStockField.SetType(BoFieldTypes.db_Float);
            requiredStockField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(requiredStockField);

            return result;
        }

        /// <summary>
        /// Empty override, so no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
