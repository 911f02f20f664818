/*
 * Declares the weight document line table as a document-lines user-defined object. CreateUDOTable
 * gathers thirteen line fields, an empty find-column list and an empty key list into a
 * bott_DocumentLines table. It then registers the table under the literal name
 * "WeightDocumentLine", with the OBJECT_CODE constant and the ARCHIVE_TABLE_NAME constant. The
 * table is attached to its header only because WeightDocumentTable.SetChildTables names this class
 * as a string. That string must therefore stay equal to this class name. SetChildTables here is
 * empty, so the lines have no children of their own.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;

using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.Weight
{
    /// <summary>
    /// <c>WeightDocumentLineTable</c> is a declaration class used to create a document type child table and all it's related db objects
    /// used to handle Weight Document Lines.
    /// <remarks>This class should be used along with definition of <c>WeightDocumentTable</c> class.</remarks>
    /// </summary>
    /// <see cref="WeightDocumentTable"/>
    [TableInstall]
    partial class WeightDocumentLineTable : UDOManager
    {
        // Constructor
        #region Constructors
        public WeightDocumentLineTable(IUIDIConnection connection) : base(connection) { }
        #endregion

        #region Methods (1)
        /// <summary>
        /// Builds the line table definition and returns it. Unlike the header, it sets none of the
        /// Can* options and no authorizations. Only the registered name, the registered code and
        /// the archive name are set after construction.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentLayoutInfo> documentLayoutInfos = new List<DocumentLayoutInfo>();


            var headersFields = CreateFieldsForHeaderTable();
            var findCols = CreateFindColumnsList();

            // bott_DocumentLines marks this as a child of a document. The header passes
            // bott_Document for its own table and lists this class as its child.
            IUDOTable table = new UDOTable(headersFields, findCols, HEADER_TABLE_NAME,
                                  "WeightDocumentLine", BoUTBTableType.bott_DocumentLines, CreateKeys());


            // The registered name is the same literal used as the table description on the line
            // above. HEADER_TABLE_NAME is used only as the table name.
            table.RegisteredUDOName = "WeightDocumentLine";
            table.RegisteredUDOCode = OBJECT_CODE;
            
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;
            
            return table;
        }
        /// <summary>
        /// Returns an empty list, so the lines declare no find columns. The header table declares a
        /// DocNum find column instead.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findCols = new List<IUDOFindColumn>();
            return findCols;

        }

        /// <summary>
        /// No indexes are defined on the line table, so the database does not stop duplicate values
        /// in any line field.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }


        /// <summary>
        /// Returns the line fields in declaration order. Each one is a fresh UDOTableField, so no
        /// field's settings overwrite another's. Names are given without the U_ prefix, which the
        /// find columns in the other tables add when they refer to such fields.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> Fields = new List<IUDOField>();
            
            IUDOField field1 = new UDOTableField();
            field1.SetName("ItemCode");
            field1.SetDescription("Item Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            // Alpha fields take an edit size, which is their maximum length in characters: 50 for
            // the item code and 200 for the batch, warehouse, bin and scale text fields.
            field1.SetEditSize(50);
            Fields.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("PlannedQuantity");
            field2.SetDescription("Planned Quantity");
            // The st_Quantity subtype on a db_Float field makes SAP Business One treat the value
            // with quantity precision. The same pairing is used for Qty and LastWeightTolerance.
            field2.SetType(BoFieldTypes.db_Float);
            field2.SetSubType(BoFldSubTypes.st_Quantity);
            Fields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("BaseLineNum");
            field3.SetDescription("Base Line Number");
            // Numeric fields are given size 11, both here and for EmpID.
            field3.SetType(BoFieldTypes.db_Numeric);
            field3.SetEditSize(11);
            Fields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("Qty");
            field4.SetDescription("Quantity");
            field4.SetType(BoFieldTypes.db_Float);
            field4.SetSubType(BoFldSubTypes.st_Quantity);
            Fields.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("EmpID");
            field5.SetDescription("Employee ID");
            field5.SetType(BoFieldTypes.db_Numeric);
            field5.SetEditSize(11);
            Fields.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("BatchNumber");
            field6.SetDescription("Batch Number");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetEditSize(200);
            Fields.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("WhsCode");
            field7.SetDescription("Warehouse Code");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(200);
            Fields.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("BinCode");
            field8.SetDescription("Bin Code");
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.SetEditSize(200);
            Fields.Add(field8);

            IUDOField field9 = new UDOTableField();
            field9.SetName("LineStatus");
            field9.SetDescription("Weight Document Line Status");
            // One character is enough for the status, because the only valid values are the
            // single-letter codes "A" and "R".
            field9.SetType(BoFieldTypes.db_Alpha);
            field9.SetEditSize(1);
            // New lines default to "A". The two ValidValuesMD entries limit stored values to "A"
            // and "R". Their descriptions come from translation keys when this method runs.
            field9.DefaultValue = "A";
            field9.ValidValuesMD.Add("A", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_ACTIVE"));
            field9.ValidValuesMD.Add("R", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_REMOVED"));
            Fields.Add(field9);

            IUDOField field10 = new UDOTableField();
            field10.SetName("WeightScaleSerialNumber");
            field10.SetDescription("Weight Scale Serial Number");
            field10.SetType(BoFieldTypes.db_Alpha);
            field10.SetEditSize(200);
            Fields.Add(field10);

            IUDOField field11 = new UDOTableField();
            field11.SetName("WeightScaleName");
            field11.SetDescription("WeightScale Name");
            field11.SetType(BoFieldTypes.db_Alpha);
            field11.SetEditSize(200);
            Fields.Add(field11);

            IUDOField field12 = new UDOTableField();
            field12.SetName("Remarks");
            field12.SetDescription("Remarks");
            // Memo fields are given no edit size, unlike the alpha and numeric fields.
            field12.SetType(BoFieldTypes.db_Memo);
            Fields.Add(field12);

            IUDOField field13 = new UDOTableField();
            field13.SetName("LastWeightTolerance");
            field13.SetDescription("LastWeightTolerance");
            field13.SetType(BoFieldTypes.db_Float);
            field13.SetSubType(BoFldSubTypes.st_Quantity);
            Fields.Add(field13);
            
            return Fields;
        }

        /// <summary>
        /// Left empty because the line table has no nested child tables.
        /// </summary>
        protected override void SetChildTables()
        {                                   
        }
        #endregion
    }
}
