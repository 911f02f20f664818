/*
 * Defines the "Item Costing" user-defined object. It is made of a master-data header table keyed
 * by item, revision and cost category, plus a separate master-data-lines table of rolled costs.
 * ItemCostingTable.CreateUDOTable combines header fields, find columns and a unique index into one
 * UDOTable and attaches a Process Force authorization. SetChildTables names, by class name, the
 * line tables that belong under the header. RolledCostTable builds its own lines table the same
 * way and declares no children. Both classes receive the connection only through the base
 * constructor.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Costing.ItemCosting
{
	[TableInstall(1)]
    public partial class ItemCostingTable : UDOManager
    {

        /// <summary>
        /// Hands the connection to the base class; nothing else is set up here.
        /// </summary>
        public ItemCostingTable(IUIDIConnection connection) : base(connection)
        {
            
        }

        /// <summary>
        /// Builds the header definition from GetHeaderFields, GetFindColumns and GetIndexes. It
        /// switches on find, delete and logging, while archive, cancel, close, year transfer and
        /// the generated default form stay off.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // This authorization is nested under the "CT_ProcessForce" parent set further down. It
            // covers both UdoCode and "DORBEFEN_ItmCst", so one permission governs both objects.
            var authorizationsList = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Item Costing", "DORBEFEN_COSTG", BoUPTOptions.bou_FullReadNone, 3, new[]{UdoCode, "DORBEFEN_ItmCst" })
            };

            // The registered code comes from UdoCode and the registered name from TableName, so
            // the object's name is the same as its table's name.
            var udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(),
                TableName, "Item Costing", BoUTBTableType.bott_MasterData,
                GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationsList)
            };

            return udoTable;
        }

        /// <summary>
        /// The entries are plain strings, so the compiler does not check them against real classes.
        /// "RolledCostTable" is the name of the class declared below, and renaming that class would
        /// not update this list.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[]
            {
                "CostingDetailsTable",
                "CoproductsTable",
                "ScrapTable",
                "RolledCostTable",
                "RolledCostPrecisionTable",
				"OverheadCostsTable",
				"CostedBomLinesTable"
            });
        }

        /// <summary>
        /// Returns six header columns. ItemCode, RevCode and CostCategoryCode are the three columns
        /// of the unique index, so their edit sizes of 55, 20 and 3 also cap the key values.
        /// Sorting is searchable but is not part of the key.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> udoFields = new List<IUDOField>();
            IUDOField udoField = new UDOTableField();
            udoField.SetName("ItemCode");
            udoField.SetDescription("Item Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(55);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("RevCode");
            udoField.SetDescription("Revision Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(20);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("CostCategoryCode");
            udoField.SetDescription("Cost Category Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(3);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("Sorting");
            udoField.SetDescription("Sorting");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(100);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("OptCostBatchSize");
            udoField.SetDescription("Optimal Costing Batch Size");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Quantity);
            // The default is given as the string "1", so a new header starts with an optimal
            // costing batch size of one unless another value is set.
            udoField.DefaultValue = "1";
            udoFields.Add(udoField);

			udoField = new UDOTableField();
			udoField.SetName("SavedCostedBomConf");
			udoField.SetDescription("Saved Costed BOM Configuration");
			// Memo type with no edit size, so the saved configuration text is not held to a fixed
			// length like the alpha columns.
			udoField.SetType(BoFieldTypes.db_Memo);
			udoField.SetSubType(BoFldSubTypes.st_None);
			udoFields.Add(udoField);

			return udoFields;
        }

        /// <summary>
        /// Find columns name user fields with the "U_" prefix that SAP Business One adds to
        /// user-defined fields. For example, "ItemCode" declared above is searched as "U_ItemCode".
        /// "Code" is the table's own key column and has no prefix. Removing a field from
        /// GetHeaderFields without also removing its find column here would leave a search alias
        /// with no column behind it.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> udoFindColumn = new List<IUDOFindColumn>();
            UDOFindColumn findColumn;

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code");
            udoFindColumn.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_ItemCode");
            findColumn.SetColumnDescription("Item Code");
            udoFindColumn.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_RevCode");
            findColumn.SetColumnDescription("Revision Code");
            udoFindColumn.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_CostCategoryCode");
            findColumn.SetColumnDescription("Cost Category Code");
            udoFindColumn.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_Sorting");
            findColumn.SetColumnDescription("Sorting");
            udoFindColumn.Add(findColumn);

            return udoFindColumn;
        }
        /// <summary>
        /// Builds one unique index over the three key header columns, named without the "U_"
        /// prefix, unlike the find columns. Because Unique is set, a second header for the same
        /// item, revision and cost category is refused. For example, two rows both holding item A,
        /// revision R1 and category 001 cannot coexist.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> indexesList = new List<IUDOTableKey>();
            UDOTableKey index = new UDOTableKey($"Index", TableName, new string[]
            {
                       "ItemCode",
                       "RevCode",
                       "CostCategoryCode",
            })
            {
                Unique = BoYesNoEnum.tYES
            };
            indexesList.Add(index);

            return indexesList;
        }
	}

	[TableInstall(2)]
    public class RolledCostTable : UDOManager
    {

        public RolledCostTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Unlike the header, no find columns, indexes or authorizations are passed here, and
        /// logging is the only option switched on.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Defined as master-data lines, so rows exist only under an item costing header. The
            // table name and registered code are both "DORBEFEN_ITC4".
            var udoTable = new UDOTable(GetChildFields(), "DORBEFEN_ITC4", "Item Costing: Rolled Cost",BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOCode = "DORBEFEN_ITC4",
                RegisteredUDOName = "DORBEFEN_ITC4",
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
            };
          
            return udoTable;
        }

        /// <summary>
        /// Empty, so no tables are registered beneath the rolled cost lines.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns 23 columns: Use, RtgCode and WhsCode, then four groups with the prefixes ATL,
        /// LL, CA and TC. Each group holds Material, Resources, FixOH, VarOH and Total in that
        /// order. All twenty cost columns are float with the Price subtype, so adding a group means
        /// copying five blocks with the same type settings. The TC names match the TC columns of
        /// the example batch sizes table.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> udoFields = new List<IUDOField>();
            // As in the header, each column gets a new field object before its setters run, since
            // the list keeps the object that was added.
            IUDOField udoField = new UDOTableField();
            udoField.SetName("Use");
            udoField.SetDescription("Use");
			udoField.SetType(BoFieldTypes.db_Alpha);
			// Edit size 1 makes Use a single-character column.
			udoField.SetEditSize(1);
			udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("RtgCode");
            udoField.SetDescription("Routing Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            // RtgCode and WhsCode are alpha columns limited to 20 and 30 characters respectively.
            udoField.SetEditSize(20);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("WhsCode");
            udoField.SetDescription("Warehouse Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(30);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("ATLMaterial");
            udoField.SetDescription("ATL Material");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("ATLResources");
            udoField.SetDescription("ATL Resources");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("ATLFixOH");
            udoField.SetDescription("ATL Fixed O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("ATLVarOH");
            udoField.SetDescription("ATL Variable O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("ATLTotal");
            udoField.SetDescription("ATL Total");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("LLMaterial");
            udoField.SetDescription("LL Material");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("LLResources");
            udoField.SetDescription("LL Resources");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("LLFixOH");
            udoField.SetDescription("LL Fixed O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("LLVarOH");
            udoField.SetDescription("LL Variable O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("LLTotal");
            udoField.SetDescription("LL Total");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("CAMaterial");
            udoField.SetDescription("CA Material");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("CAResources");
            udoField.SetDescription("CA Resources");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("CAFixOH");
            udoField.SetDescription("CA Fixed O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("CAVarOH");
            udoField.SetDescription("CA Variable O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("CATotal");
            udoField.SetDescription("CA Total");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("TCMaterial");
            udoField.SetDescription("TC Material");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("TCResources");
            udoField.SetDescription("TC Resources");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("TCFixOH");
            udoField.SetDescription("TC Fixed O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("TCVarOH");
            udoField.SetDescription("TC Variable O/H");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);


            udoField = new UDOTableField();
            udoField.SetName("TCTotal");
            udoField.SetDescription("TC Total");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Price);
            udoFields.Add(udoField);

            return udoFields;
        }

    }

}
