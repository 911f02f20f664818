/*
 * Defines the installation schema for a master-data lines table that holds properties attached to
 * a resource of a routing operation within a bill of materials. CreateUDOTable builds the columns
 * with CreateFieldsForTable and a unique index with CreateKeysCollection, then registers the table
 * under its TableName and ObjectCode with archiving on. The columns match the per-operation
 * property table with one extra column, RtOpRscCode, which is also added to the index. Because the
 * index refers to columns by name, field names and key names have to be changed together.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfmanufacturingRoutingOperationResourcePropertiesTable : UDOManager
    {
        #region Public Constructors

        public BillOfmanufacturingRoutingOperationResourcePropertiesTable(CylaLia.Core.Connection.IUIDIConnection con)
            : base(con)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        /// <summary>
        /// Left empty: no child tables are attached to this table.
        /// </summary>
        protected override void SetChildTables()
        {
            ;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Returns the column definitions in the order they are added. For Alpha fields the edit
        /// size is the maximum text length, e.g. 50 characters for BomCode and 20 for the other
        /// code columns.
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

            // Numeric with up to 10 digits rather than a text code, and part of the unique index.
            field = new UDOTableField();
            field.SetName("RtgOprCode");
            field.SetDescription("Rtg-Operation Code");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("OprCode");
            field.SetDescription("Operation Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            // Stored as a number of up to 10 digits even though its description says resource
            // code. It sits between OprCode and PrpCode in the unique index.
            field = new UDOTableField();
            field.SetName("RtOpRscCode");
            field.SetDescription("Resource Code");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("PrpCode");
            field.SetDescription("Property Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            // Limited to two characters and to the values from ConditionTypes.ValidValues, so any
            // code offered there must fit in two characters.
            field = new UDOTableField();
            field.SetName("PrpConType");
            field.SetDescription("Condition Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(2);
            field.ValidValuesMD = ConditionTypes.ValidValues();
            collection.Add(field);

            // PrpConValue and PrpConValueTo are both floats with the quantity subtype, so both use
            // the same quantity formatting.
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

            // Memo column, so no edit size is set.
            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            collection.Add(field);
            #endregion

            return collection;
        }

        /// <summary>
        /// Builds one unique index over seven columns. Compared with the per-operation property
        /// table it adds RtOpRscCode, so the same property can be stored once for each resource of
        /// an operation, but not twice for the same resource.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            // Each name must match a field from CreateFieldsForTable; a renamed field left
            // unchanged here makes the index refer to a column the table lacks.
            UDOTableKey key = new UDOTableKey("Index", this.TableName, new string[]{"BomCode", "RevCode", "RtgCode", "RtgOprCode", "OprCode", "RtOpRscCode", "PrpCode"});
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);

            return keys;
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Fields are created first and handed to the UDOTable along with the seven-column index,
        /// using the master data lines table type.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsCollection = this.CreateFieldsForTable();

            IUDOTable result = new UDOTable(fieldsCollection, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            result.RegisteredUDOName = this.TableName;
            result.RegisteredUDOCode = this.ObjectCode;
            result.CanArchive = BoYesNoEnum.tYES;
            // Archived rows go to this named table, which is distinct from the archive names used
            // by the sibling BOM tables.
            result.ArchiveTableName = "DORBEFEN_ABOM17";
            return result;
        }

        #endregion Protected Methods
    }
}
