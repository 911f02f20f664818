/*
 * Defines the installation schema for a master-data lines table that holds properties attached to
 * operations of a bill-of-materials routing. CreateUDOTable produces the table definition by
 * combining the columns from CreateFieldsForTable with the unique index from CreateKeysCollection.
 * It registers the table under its own TableName and ObjectCode and turns archiving on. The index
 * lists its columns by name, so it depends on the field names staying in step. SetChildTables adds
 * nothing, so the table has no child tables.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingRoutingOperationProperiesTable : UDOManager
    {
        #region Protected Methods

        /// <summary>
        /// Left empty: no child tables are attached to this table's registration.
        /// </summary>
        protected override void SetChildTables()
        {
            ;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Builds one unique index over the six columns that place a property on a routing
        /// operation. The database then rejects a second row with the same BOM, revision, routing,
        /// routing-operation value, operation and property.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            // These names must match the names given in CreateFieldsForTable exactly; renaming a
            // field there without changing this array leaves the index naming a column the table
            // does not define.
            UDOTableKey key = new UDOTableKey("Index", this.TableName, new string[]{"BomCode", "RevCode", "RtgCode", "RtgOprCode", "OprCode", "PrpCode"});
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);

            return keys;
        }

        /// <summary>
        /// Returns the column definitions in the order they are added. For Alpha fields the edit
        /// size is the maximum text length, e.g. BomCode takes up to 50 characters while the other
        /// code columns take 20.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> collection = new List<IUDOField>();
            #region Table Structure
            IUDOField field = new UDOTableField();
            field.SetName("BomCode");
            field.SetDescription("BOM Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("RevCode");
            field.SetDescription("Revision Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("RtgCode");
            field.SetDescription("Routing Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            // Numeric with up to 10 digits, unlike the text code columns around it, though it
            // still takes part in the unique index.
            field = new UDOTableField();
            field.SetName("RtgOprCode");
            field.SetDescription("Routing-Operation Code");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("OprCode");
            field.SetDescription("Operation Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("PrpCode");
            field.SetDescription("Property Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            // Restricted to two characters and to the valid values returned by
            // ConditionTypes.ValidValues, so every condition type code offered there has to fit in
            // two characters.
            field = new UDOTableField();
            field.SetName("PrpConType");
            field.SetDescription("Condition Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(2);
            field.ValidValuesMD = ConditionTypes.ValidValues();
            collection.Add(field);

            // PrpConValue and PrpConValueTo are both floats with the quantity subtype, so they
            // follow the same quantity formatting.
            field = new UDOTableField();
            field.SetName("PrpConValue");
            field.SetDescription("Condition Value");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(20);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("PrpConValueTo");
            field.SetDescription("Condition Value To");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(20);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("UnitOfMeasure");
            field.SetDescription("Unit of Measure");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("WordCode");
            field.SetDescription("Word Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            collection.Add(field);

            // Memo column, so no edit size is set for it.
            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            collection.Add(field);
            #endregion
            return collection;
        }

        #endregion Private Methods

        #region Public Constructors

        public BillOfManufacturingRoutingOperationProperiesTable(CylaLia.Core.Connection.IUIDIConnection con)
            : base(con)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Fields are built first and passed to the UDOTable together with the index, using the
        /// master data lines table type.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsCollection = this.CreateFieldsForTable();

            IUDOTable result = new UDOTable(fieldsCollection, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            result.RegisteredUDOName = this.TableName;
            result.RegisteredUDOCode = this.ObjectCode;
            result.CanArchive = BoYesNoEnum.tYES;
            // Rows archived from this table go to this named table; the sibling BOM tables each
            // use a different archive name.
            result.ArchiveTableName = "DORBEFEN_ABOM13";
            return result;
        }

        #endregion Protected Methods
    }
}
