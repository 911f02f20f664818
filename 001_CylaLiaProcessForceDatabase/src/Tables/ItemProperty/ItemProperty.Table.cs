/*
 * Describes the item property master-data object for the SAP Business One DI API. CreateUDOTable
 * combines the results of three private builders (header fields, find columns and keys) with
 * behaviour flags and an authorization entry into one UDOTable. SetChildTables names the two
 * line-table classes that belong under it. The connection, TableName, ObjectCode, TableDescription
 * and ArchiveTableName come from UDOManager, so the builders only produce data and make no
 * database calls themselves. Field names here are written without a prefix, while the find columns
 * refer to the same fields with the U_ prefix that SAP gives user fields.
 */
using System.Collections.Generic;

using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using CylaLia.Core.Connection;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemProperty
{
    [TableInstall]
    public partial class ItemPropertyTable : UDOManager
    {
        /// <summary>
        /// Hands the connection to UDOManager; the class keeps no state of its own beyond what the
        /// base holds.
        /// </summary>
        public ItemPropertyTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds a fresh description on every call, with new field, find and key lists, so nothing
        /// is shared between calls.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            ///////////UDO common settings
            List<DocumentAuthorizationInfo> _documentAuthorizationInfo = new List<DocumentAuthorizationInfo>();
            // The permission entry is tied to this object through ObjectCode, and bou_FullReadNone
            // offers the full, read-only and none access levels; it is then placed under the
            // CT_ProcessForce authorization group below.
            _documentAuthorizationInfo.Add(new DocumentAuthorizationInfo(TableName, "Item Properties", "DORBEFEN_IDSET", 
                                          BoUPTOptions.bou_FullReadNone, 4, new string[] { ObjectCode }));

            // This overload takes header fields, find columns, name, description, table type and
            // keys; bott_MasterData gives the table the built-in Code column that the first find
            // column refers to. Logging and delete are on, while archive, cancel, close, year
            // transfer and the generated default form are off.
            IUDOTable _UDOTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription,
                                                BoUTBTableType.bott_MasterData, DefineKeys())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, _documentAuthorizationInfo)
            };

            return _UDOTable;
        }

        /// <summary>
        /// The children are registered as class-name strings, so renaming ItemPropertyWordsTable or
        /// the other child class means updating these literals by hand, because the compiler does
        /// not check them.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.Add("ItemPropertyWordsTable");
            ChildTablesClasses.Add("ItemPropertyBusinessPartnerRelationsTable");
        }

        /// <summary>
        /// Returns fourteen header fields: five alpha text fields (PrpCode and UoM of size 20,
        /// PrpName 100, PrpDesc 250, GrpCode 20), one numeric field and eight one-character alpha
        /// fields from IsQcTesting to Other.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> _columns = new List<IUDOField>();
            //Fields definition

            IUDOField _PrpCode = new UDOTableField
            {
                UDFName = "PrpCode",
                Description = "Property Code",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            _columns.Add(_PrpCode);

            IUDOField _PrpName = new UDOTableField
            {
                UDFName = "PrpName",
                Description = "Property Name",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            _columns.Add(_PrpName);

            IUDOField _PrpDesc = new UDOTableField
            {
                UDFName = "PrpDesc",
                Description = "Property Description",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 250
            };
            _columns.Add(_PrpDesc);

            IUDOField _UoM = new UDOTableField
            {
                UDFName = "UoM",
                Description = "Unit of Measure",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            _columns.Add(_UoM);

            IUDOField _GrpCode = new UDOTableField
            {
                UDFName = "GrpCode",
                Description = "Group Code",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            _columns.Add(_GrpCode);

            // SubGrpLineNo is the only numeric header field, with edit size 10, and it has no
            // entry in the find column list.
            IUDOField _SubGrpLineNo = new UDOTableField
            {
                UDFName = "SubGrpLineNo",
                Description = "Subgroup Line No.",
                FieldType = BoFieldTypes.db_Numeric,
                EditSize = 10,
            };
            _columns.Add(_SubGrpLineNo);

            // This and the following seven fields (ProdOrders, ShipDoc, PickLists, MSDS,
            // PurOrders, Returns, Other) are all one-character alpha fields with no default value
            // set.
            IUDOField _IsQcTesting = new UDOTableField
            {
                UDFName = "IsQcTesting",
                Description = "Is QC Testing",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_IsQcTesting);

            IUDOField _ProdOrders = new UDOTableField
            {
                UDFName = "ProdOrders",
                Description = "Production Orders",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_ProdOrders);

            IUDOField _ShipDoc = new UDOTableField
            {
                UDFName = "ShipDoc",
                Description = "Shipment Documentation",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_ShipDoc);


            IUDOField _PickLists = new UDOTableField
            {
                UDFName = "PickLists",
                Description = "Pick Lists",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_PickLists);

            IUDOField _MSDS = new UDOTableField
            {
                UDFName = "MSDS",
                Description = "MSDS",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_MSDS);

            IUDOField _PurOrders = new UDOTableField
            {
                UDFName = "PurOrders",
                Description = "Purchase Orders",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_PurOrders);

            IUDOField _Return = new UDOTableField
            {
                UDFName = "Returns",
                Description = "Returns",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_Return);

            IUDOField _Other = new UDOTableField
            {
                UDFName = "Other",
                Description = "Other",
                FieldType = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            _columns.Add(_Other);

            return _columns;
        }

        /// <summary>
        /// Lists Code followed by every header field except SubGrpLineNo, each alias carrying the
        /// U_ prefix that the database column has, while the description repeats the field's own
        /// description text.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> _FindColumns = new List<IUDOFindColumn>();
            IUDOFindColumn fcCode = new UDOFindColumn
            {
                ColumnAlias = "Code",
                ColumnDescription = "Code"
            };
            _FindColumns.Add(fcCode);
            IUDOFindColumn fcPrpCode = new UDOFindColumn
            {
                ColumnAlias = "U_PrpCode",
                ColumnDescription = "Property Code"
            };
            _FindColumns.Add(fcPrpCode);
            IUDOFindColumn fcPrpName = new UDOFindColumn
            {
                ColumnAlias = "U_PrpName",
                ColumnDescription = "Property Name"
            };
            _FindColumns.Add(fcPrpName);
            IUDOFindColumn fcPrpDesc = new UDOFindColumn
            {
                ColumnAlias = "U_PrpDesc",
                ColumnDescription = "Property Description"
            };
            _FindColumns.Add(fcPrpDesc);
            IUDOFindColumn fcUoM = new UDOFindColumn
            {
                ColumnAlias = "U_UoM",
                ColumnDescription = "Unit of Measure"
            };
            _FindColumns.Add(fcUoM);
            IUDOFindColumn fcGrpCode = new UDOFindColumn
            {
                ColumnAlias = "U_GrpCode",
                ColumnDescription = "Group Code"
            };
            _FindColumns.Add(fcGrpCode);
            IUDOFindColumn fcIsQcTesting = new UDOFindColumn
            {
                ColumnAlias = "U_IsQcTesting",
                ColumnDescription = "Is QC Testing"
            };
            _FindColumns.Add(fcIsQcTesting);
            IUDOFindColumn fcProdOrders = new UDOFindColumn
            {
                ColumnAlias = "U_ProdOrders",
                ColumnDescription = "Production Orders"
            };
            _FindColumns.Add(fcProdOrders);
            IUDOFindColumn fcShipDoc = new UDOFindColumn
            {
                ColumnAlias = "U_ShipDoc",
                ColumnDescription = "Shipment Documentation"
            };
            _FindColumns.Add(fcShipDoc);
            IUDOFindColumn fcPickLists = new UDOFindColumn
            {
                ColumnAlias = "U_PickLists",
                ColumnDescription = "Pick Lists"
            };
            _FindColumns.Add(fcPickLists);
            IUDOFindColumn fcMSDS = new UDOFindColumn
            {
                ColumnAlias = "U_MSDS",
                ColumnDescription = "MSDS"
            };
            _FindColumns.Add(fcMSDS);
            IUDOFindColumn fcPurOrders = new UDOFindColumn
            {
                ColumnAlias = "U_PurOrders",
                ColumnDescription = "Purchase Orders"
            };
            _FindColumns.Add(fcPurOrders);
            IUDOFindColumn fcReturns = new UDOFindColumn
            {
                ColumnAlias = "U_Returns",
                ColumnDescription = "Returns"
            };
            _FindColumns.Add(fcReturns);
            IUDOFindColumn fcOther = new UDOFindColumn
            {
                ColumnAlias = "U_Other",
                ColumnDescription = "Other"
            };
            _FindColumns.Add(fcOther);
            return _FindColumns;
        }

        /// <summary>
        /// Declares a single key named Index on this table, listing the field without its U_
        /// prefix, just as UDFName does.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            List<IUDOTableKey> _Keys = new List<IUDOTableKey>();

            UDOTableKey _PrpCodeIndex = new UDOTableKey("Index", TableName, new string[] { "PrpCode" })
            {
                // Because the key is unique, once it exists two item property records cannot share
                // the same PrpCode value.
                Unique = BoYesNoEnum.tYES
            };
            _Keys.Add(_PrpCodeIndex);

            return _Keys;
        }
    }

}
