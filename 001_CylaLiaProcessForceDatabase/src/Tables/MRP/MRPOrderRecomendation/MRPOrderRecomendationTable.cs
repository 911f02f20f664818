/*
 * Defines, for installation through the TableInstall attribute, a user-defined object table that
 * stores MRP order recommendations. Its columns cover scenario and run identifiers, item, business
 * partner, warehouses, dates, quantities, units of measure, custom date, price and discount
 * overrides, and distribution rule codes. CreateUDOTable collects the header columns, the single
 * find column and an empty key list from the private builders. It then wraps them with permission
 * and capability settings for the inherited UDOManager. SetChildTables names one linked child
 * table by string, and the table name, description, object code and archive name come from
 * inherited members.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.Database.Tables.MRP.MRPOrderRecomendation
{

    [TableInstall]
    public partial class MRPOrderRecomendationTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to the UDOManager base constructor.
        /// </summary>
        public MRPOrderRecomendationTable(IUIDIConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// Builds the whole object definition in one pass: a permission entry, then the table from
        /// the three builders, then the capability flags. Nothing is cached here, so every call
        /// produces a new definition.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The capacity of 1 matches the single entry added on the next line; adding more
            // entries only grows the list.
            var authorizations = new List<DocumentAuthorizationInfo>(1);
            // The entry is keyed by this table's name and the permission identifier
            // "DORBEFEN_QCSET". It offers the full, read-only and none levels of BoUPTOptions and
            // lists "DORBEFEN_OrderRec" in its string array.
            authorizations.Add(new DocumentAuthorizationInfo(this.TableName, "OrderRecomendation", "DORBEFEN_QCSET", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2, new[] { "DORBEFEN_OrderRec" }));

            // Registered as master data rather than as a document type. Logging, find and delete
            // are on, while archive, cancel, close, year transfer and the generated default form
            // are off. Object code and name reuse the inherited ObjectCode and TableName, so
            // changing those changes the registered identity. The permission entry is placed under
            // a parent node with id CT_ProcessForce and caption Process Force.
            IUDOTable table = new UDOTable(GetHeaderColumns(), GetFindColumns(), this.TableName, this.TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterData, GetHeaderKeys())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanFind = SAPbobsCOM.BoYesNoEnum.tYES,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCancel = SAPbobsCOM.BoYesNoEnum.tNO,
                CanDelete = SAPbobsCOM.BoYesNoEnum.tYES,
                CanClose = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO,
                CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO,

                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, authorizations)
            };

            return table;
        }


        /// <summary>
        /// Child tables are declared by class name as a string rather than by type. The name must
        /// match the child table class exactly, and the compiler will not catch a rename of that
        /// class.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[] { "OrderRecomendationLinksTable" });
        }

        /// <summary>
        /// Returns the header columns in declaration order. Yes/no flags are one-character alpha
        /// columns with a Y or N default. Each time of day is its own db_Date column with subtype
        /// st_Time, placed beside its date column. Quantities are floats with subtype st_Quantity.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();

            // ScenarioCode is also the only search column; keep this name in step with the
            // U_ScenarioCode alias in GetFindColumns.
            columns.Add(new UDOTableField()
                .SetName("ScenarioCode")
                .SetDescription("ScenarioCode")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(50));

            columns.Add(new UDOTableField()
                .SetName("RecToken")
                .SetDescription("RecomendationToken")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(40));
            // Opened is the only flag defaulting to "Y". Every other single-character flag below
            // defaults to "N", so a new row starts open with all other flags cleared.
            columns.Add(new UDOTableField()
                .SetName("Opened")
                .SetDescription("Opened")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1)
                .SetDefaultValue("Y"));

            // The recommendation moment is split into two columns: this date and the following
            // time column, which reuses db_Date with the st_Time subtype.
            columns.Add(new UDOTableField()
                 .SetName("RecomendationDate")
                 .SetDescription("Recomendation Date")
                 .SetType(SAPbobsCOM.BoFieldTypes.db_Date)
                 .SetEditSize(10));

            columns.Add(new UDOTableField()
                 .SetName("RecomendationTime")
                 .SetDescription("Recomendation Time")
                 .SetType(SAPbobsCOM.BoFieldTypes.db_Date)
                 .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time)
                 .SetEditSize(10));

            columns.Add(new UDOTableField()
                 .SetName("DocumentType")
                 .SetDescription("Docuent Type")
                 .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                 .SetEditSize(100));

            columns.Add(new UDOTableField()
                .SetName("CardCode")
                .SetDescription("CardCode")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(50));

            columns.Add(new UDOTableField()
                .SetName("ItemCode")
                .SetDescription("ItemCode")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(50));

            columns.Add(new UDOTableField()
                .SetName("Revision")
                .SetDescription("Revision")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(50));

            // Due date and due time follow the same date plus time split as the recommendation
            // moment above.
            columns.Add(new UDOTableField()
                .SetName("DueDate")
                .SetDescription("Due Date")
                .SetEditSize(10)
                .SetType(SAPbobsCOM.BoFieldTypes.db_Date));

            columns.Add(new UDOTableField()
                 .SetName("DueTime")
                 .SetDescription("Due Time")
                 .SetType(SAPbobsCOM.BoFieldTypes.db_Date)
                 .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time)
                 .SetEditSize(10));

            columns.Add(new UDOTableField()
                .SetName("WhsCode")
                .SetDescription("WhsCode")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(8));

            columns.Add(new UDOTableField()
                .SetName("ToWhsCode")
                .SetDescription("ToWhsCode")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(8));

            columns.Add(new UDOTableField()
                .SetName("Remarks")
                .SetDescription("Remarks")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Memo)
                .SetEditSize(11));

            // Four quantity columns follow: base, inventory, open inventory and selected. All are
            // floats with the quantity subtype and an edit size of 11.
            columns.Add(new UDOTableField()
                .SetName("BaseInvntQty")
                .SetDescription("Base Qty")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Float)
                .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity)
                .SetEditSize(11));

            columns.Add(new UDOTableField()
                .SetName("InvntQty")
                .SetDescription("Invntory Qty")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Float)
                .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity)
                .SetEditSize(11));

            columns.Add(new UDOTableField()
                .SetName("OpenInvntQty")
                .SetDescription("Open Invntory Qty")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Float)
                .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity)
                .SetEditSize(11));

            columns.Add(new UDOTableField()
                .SetName("SelectedQty")
                .SetDescription("Selected Qty")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Float)
                .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity)
                .SetEditSize(11));

            // The unit of measure is kept in three columns: this 30-character name, plus
            // InvntUoMCode and InvntUoMGroupName further down at 200 characters each.
            columns.Add(new UDOTableField()
                .SetName("InvntUoM")
                .SetDescription("Inventory Unit of Measure")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(30));

            // DocSeries is numeric, unlike the other code-like columns, which are all alpha.
            columns.Add(new UDOTableField()
                .SetName("DocSeries")
                .SetDescription("Documment Series")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Numeric)
                .SetEditSize(10));

            columns.Add(new UDOTableField()
                .SetName("Create")
                .SetDescription("Create")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1).SetDefaultValue("N"));

            // Extra recommendations and extra BOM recommendations are marked by two separate
            // flags, both defaulting to N.
            columns.Add(new UDOTableField()
                .SetName("IsExtraRecommendation")
                .SetDescription("IsExtraRecommendation")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1).SetDefaultValue("N"));
            columns.Add(new UDOTableField()
               .SetName("IsExtraRecommendationBOM")
               .SetDescription("IsExtraRecommendationBOM")
               .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
               .SetEditSize(1).SetDefaultValue("N"));
            columns.Add(new UDOTableField()
                 .SetName("RunId")
                 .SetDescription("Run Id")
                 .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                 .SetEditSize(50));

            columns.Add(new UDOTableField()
                .SetName("InvntUoMCode")
                .SetDescription("Inventory Unit of Measure Code")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(200));

            columns.Add(new UDOTableField()
                .SetName("InvntUoMGroupName")
                .SetDescription("Inventory Unit of Measure Group Name")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(200));

            // Its description limits IsFromPlannedStock to inventory transfer requests, but
            // nothing in this definition enforces that.
            columns.Add(new UDOTableField()
                .SetName("IsFromPlannedStock")
                .SetDescription("Is From PlannedStock, only for Inventroy Transfer Requests")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1).SetDefaultValue("N"));

            // Each override below has a flag column defaulting to N followed by its value columns:
            // date plus time, then price plus currency, then discount.
            columns.Add(new UDOTableField()
                .SetName("CustomRcmDateSet")
                .SetDescription("Custom Recommendation Date Set")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1).SetDefaultValue("N"));
            columns.Add(new UDOTableField()
                .SetName("CustomRcmDate")
                .SetDescription("Custom Recommendation Date")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Date)
                .SetEditSize(10));
            columns.Add(new UDOTableField()
                .SetName("CustomRcmTime")
                .SetDescription("Custom Recommendation Time")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Date)
                .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time)
                .SetEditSize(10));

            columns.Add(new UDOTableField()
                .SetName("CustomPriceSet")
                .SetDescription("Custom Price Set")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1).SetDefaultValue("N"));
            // CustomPrice sets only the price subtype and no edit size.
            columns.Add(new UDOTableField()
                .SetName("CustomPrice")
                .SetDescription("Custom Price")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Float)
                .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Price));
            columns.Add(new UDOTableField()
                .SetName("CustomCurrency")
                .SetDescription("Custom Currency")
                .SetEditSize(3)
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha));

            columns.Add(new UDOTableField()
                .SetName("CustomDiscountSet")
                .SetDescription("Custom Discount Set")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1).SetDefaultValue("N"));
            // The discount value column is spelled CusDiscount, not CustomDiscount, and carries
            // the percentage subtype with no edit size.
            columns.Add(new UDOTableField()
                .SetName("CusDiscount")
                .SetDescription("Custom Discount")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Float)
                .SetSubType(SAPbobsCOM.BoFldSubTypes.st_Percentage));
            columns.Add(new UDOTableField()
                .SetName("IsDelayedSupply")
                .SetDescription("IsDelayedSupply")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(1).SetDefaultValue("N"));

            columns.Add(new UDOTableField()
                .SetName("Classification")
                .SetDescription("Classification")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(10));
            columns.Add(new UDOTableField()
                .SetName("Project")
                .SetDescription("Project")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(20));
            // OcrCode holds the distribution rule, and OcrCode2 to OcrCode5 hold the further
            // costing codes; all five are 8-character alpha columns.
            columns.Add(new UDOTableField()
                .SetName("OcrCode")
                .SetDescription("Distribution Rule")
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha)
                .SetEditSize(8));
            columns.Add(new UDOTableField()
                .SetName("OcrCode2")
                .SetDescription("Costing Code 2")
                .SetEditSize(8)
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha));
            columns.Add(new UDOTableField()
                .SetName("OcrCode3")
                .SetDescription("Costing Code 3")
                .SetEditSize(8)
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha));
            columns.Add(new UDOTableField()
                .SetName("OcrCode4")
                .SetDescription("Costing Code 4")
                .SetEditSize(8)
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha));
            columns.Add(new UDOTableField()
                .SetName("OcrCode5")
                .SetDescription("Costing Code 5")
                .SetEditSize(8)
                .SetType(SAPbobsCOM.BoFieldTypes.db_Alpha));
            return columns;
        }

        /// <summary>
        /// Only ScenarioCode is searchable. The alias carries the U_ prefix that SAP Business One
        /// puts on user-defined field columns, while the header column itself is declared without
        /// it.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var findColumns = new List<IUDOFindColumn>();
            findColumns.Add(new UDOFindColumn()
                .SetColumnAlias("U_ScenarioCode")
                .SetColumnDescription("Scenario Code"));
            return findColumns;
        }

        /// <summary>
        /// Returns a new empty list, so UDOTable receives no header keys; any key over these
        /// columns would have to be declared here.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            return new List<IUDOTableKey>();
        }

    }

}
