/*
 * Defines the schema of a master-data lines table that records relations between routing
 * operations, including a phantom item and phantom operation for each row. CreateUDOTable takes
 * the columns from CreateFieldsForTable and an empty key list, registers the table under its
 * TableName and ObjectCode, and enables archiving. Because no user index is defined, the database
 * does not check these columns for uniqueness.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BillOfMaterials
{
    [TableInstall]
    public partial class BillOfManufacturingRoutingOperationRelationsTable : UDOManager
    {
        #region Public Constructors

        public BillOfManufacturingRoutingOperationRelationsTable(CylaLia.Core.Connection.IUIDIConnection connection)
            : base(connection)
        {
        }

        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Returns an empty list, so rows repeating the same routing code, lines and phantom codes
        /// are accepted.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> collection = new List<IUDOField>();
            #region Table Structure
            IUDOField field = new UDOTableField();
            field.SetName("RtgCode");
            field.SetDescription("Routing Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            // BaseLine is numeric with up to 10 digits, while POprLine below is a 20-character
            // text column.
            field = new UDOTableField();
            field.SetName("BaseLine");
            field.SetDescription("Base Operation Line");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("POprLine");
            field.SetDescription("Parent Operation Line");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);

            // Holds up to 50 characters, the same width as BomCode in the sibling BOM tables.
            field = new UDOTableField();
            field.SetName("PhantomItemCode");
            field.SetDescription("Phantom Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            collection.Add(field);

            field = new UDOTableField();
            field.SetName("PhantomOprCode");
            field.SetDescription("Phantom Operation Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            collection.Add(field);
            #endregion

            return collection;
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Left empty: this table registers no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
            ;
        }

        /// <summary>
        /// Builds the definition as a master data lines table from the fields and the empty key
        /// list.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsCollection = this.CreateFieldsForTable();

            IUDOTable result = new UDOTable(fieldsCollection, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            result.RegisteredUDOName = this.TableName;
            result.RegisteredUDOCode = this.ObjectCode;
            result.CanArchive = BoYesNoEnum.tYES;
            // Archived rows go to this named table, which differs from the archive names of the
            // sibling tables.
            result.ArchiveTableName = "DORBEFEN_ABOM20";
            return result;
        }

        #endregion Protected Methods
    }
}
