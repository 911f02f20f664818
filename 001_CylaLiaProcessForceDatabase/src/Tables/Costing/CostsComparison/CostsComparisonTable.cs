/*
 * Defines a master-data user-defined object for costs comparison headers, with one child table.
 * CreateUDOTable passes GetHeaderFields, GetFindColumns and GetIndexes straight into the UDOTable
 * constructor, sets its capability flags and adds one authorization entry under "DORBEFEN_COSTG".
 * GetIndexes declares a unique key over item, revision, cost category and routing, so each such
 * combination can appear only once.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.CostsComparison
{
    [TableInstall(1)]
    public partial class CostsComparisonTable : UDOManager
    {
        /// <summary>
        /// Stores nothing itself; the connection goes straight to UDOManager.
        /// </summary>
        public CostsComparisonTable(IUIDIConnection connection)
              : base(connection) { }

        /// <summary>
        /// Unlike the costed BOM table, no report type is set. Archive is off even though
        /// ArchiveTableName is assigned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var documentAutorizationInfos = new List<DocumentAuthorizationInfo>();
            // A single authorization entry placed under the "DORBEFEN_COSTG" parent and tied to
            // UdoCode, so the UDO registration and its permission refer to the same object.
            documentAutorizationInfos.Add(new DocumentAuthorizationInfo(TableName, "Costs Comparison", "DORBEFEN_COSTG", BoUPTOptions.bou_FullReadNone, 3, UdoCode));
            // The three helper calls run as arguments, so their lists exist before the table
            // object does.
            var costsCompr = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, "Costs Comparison",
                           BoUTBTableType.bott_MasterData, GetIndexes())
            {
                RegisteredUDOCode = this.UdoCode,
                RegisteredUDOName = this.TableName,
                ArchiveTableName = ArchiveTableName,

                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAutorizationInfos)
            };

            return costsCompr;
        }

        /// <summary>
        /// The child resolves to
        /// "CylaLia.ProcessForce.Database.Tables.Costing.CostsComparison.ExampleBatchSizesTable";
        /// this string follows the namespace of this class.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[]
                 {
                    this.GetType().Namespace + ".ExampleBatchSizesTable"
                 });
        }
        /// <summary>
        /// Returns six header fields, each in its own variable. RevisionCode and RoutingCode are
        /// spelled out here, while the costed BOM table uses RevCode and RtgCode.
        /// </summary>
        List<IUDOField> GetHeaderFields()
        {
            var fields = new List<IUDOField>();
            IUDOField itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            IUDOField revCode = new UDOTableField();
            revCode.SetName("RevisionCode");
            revCode.SetDescription("Revision Code");
            revCode.SetType(BoFieldTypes.db_Alpha);
            revCode.SetEditSize(50);
            fields.Add(revCode);

            IUDOField costCategoryCode = new UDOTableField();
            costCategoryCode.SetName("CostCategoryCode");
            costCategoryCode.SetDescription("Cost Category Code");
            costCategoryCode.SetType(BoFieldTypes.db_Alpha);
            costCategoryCode.SetEditSize(3);
            fields.Add(costCategoryCode);

            IUDOField routingCode = new UDOTableField();
            routingCode.SetName("RoutingCode");
            routingCode.SetDescription("RoutingCode");
            routingCode.SetType(BoFieldTypes.db_Alpha);
            routingCode.SetEditSize(50);
            fields.Add(routingCode);

            // Sorting is a 160-character alpha field, much wider than the code fields.
            IUDOField sorting = new UDOTableField();
            sorting.SetName("Sorting");
            sorting.SetDescription("Sorting");
            sorting.SetType(BoFieldTypes.db_Alpha);
            sorting.SetEditSize(160);
            fields.Add(sorting);

            // DefaultValue is set in the initializer, so new rows get "N" unless a value is
            // written; it is the only header field here with a default.
            var useFGBatchSize = new UDOTableField
            {
                DefaultValue = "N"
            };
            useFGBatchSize.SetName("UseFGBatchSize");
            useFGBatchSize.SetDescription("Use Final-Good Batch Size");
            useFGBatchSize.SetType(BoFieldTypes.db_Alpha);
            useFGBatchSize.SetEditSize(1);
            fields.Add(useFGBatchSize);

            return fields;
        }
        /// <summary>
        /// Returns Code plus five fields, each alias being "U_" and the field name. UseFGBatchSize
        /// is not included, so it cannot be searched.
        /// </summary>
        List<IUDOFindColumn> GetFindColumns()
        {
            var findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn code = new UDOFindColumn();
            code.SetColumnAlias("Code");
            code.SetColumnDescription("Code");
            findColumns.Add(code);

            IUDOFindColumn itemCode = new UDOFindColumn();
            itemCode.SetColumnAlias("U_ItemCode");
            itemCode.SetColumnDescription("Item Code");
            findColumns.Add(itemCode);

            IUDOFindColumn revCode = new UDOFindColumn();
            revCode.SetColumnAlias("U_RevisionCode");
            revCode.SetColumnDescription("Revision Code");
            findColumns.Add(revCode);

            IUDOFindColumn costCategoryCode = new UDOFindColumn();
            costCategoryCode.SetColumnAlias("U_CostCategoryCode");
            costCategoryCode.SetColumnDescription("Cost Category Code");
            findColumns.Add(costCategoryCode);

            IUDOFindColumn routingCode = new UDOFindColumn();
            routingCode.SetColumnAlias("U_RoutingCode");
            routingCode.SetColumnDescription("Routing Code");
            findColumns.Add(routingCode);

            IUDOFindColumn sorting = new UDOFindColumn();
            sorting.SetColumnAlias("U_Sorting");
            sorting.SetColumnDescription("Sorting");
            findColumns.Add(sorting);

            return findColumns;
        }

        /// <summary>
        /// The column list uses the field names without "U_". Example: a second row with ItemCode
        /// "A", RevisionCode "R1", CostCategoryCode "001" and RoutingCode "RT" is rejected, but
        /// changing any one of the four values makes it distinct. Sorting and UseFGBatchSize are
        /// not part of the key.
        /// </summary>
        List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            var index = new UDOTableKey("Index", TableName, "ItemCode", "RevisionCode", "CostCategoryCode", "RoutingCode");
            index.Unique = BoYesNoEnum.tYES;
            indexes.Add(index);
            return indexes;
        }
    }
}
