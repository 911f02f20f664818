/*
 * Defines the database setup for a master-data user-defined object that stores costed
 * bill-of-materials headers. CreateUDOTable gathers the header fields from GetFields, the
 * searchable columns from GetFindColumns and an empty key list from CreateKeysCollection. It wraps
 * them in a UDOTable together with capability flags, one Crystal report layout and one
 * authorization entry. SetChildTables names a single child table by its type name. The constructor
 * only hands the connection to UDOManager, and the class itself keeps no state apart from the
 * lists it builds.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.Database.Tables.Costing.CostedBillOfMaterials
{
    [TableInstall]
    internal partial class CostedBillOfMaterialsTable : UDOManager
    {
        /// <summary>
        /// Keeps no connection of its own; the connection is passed straight to UDOManager.
        /// </summary>
        public CostedBillOfMaterialsTable(IUIDIConnection connection)
           : base(connection) { }

        /// <summary>
        /// Each call builds fresh lists and a new UDOTable, so nothing is shared between calls.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The one English layout points at a report file by relative path and reaches the UDO
            // only through the ReportTypeUDO built below, alongside the "DORBEFEN_CBMRep" code.
            var lay = new List<DocumentLayoutInfo>();
            lay.Add(new DocumentLayoutInfo("Costed BOM (ProcessForce)", @"UI\Reports\PF_Costed_BOM_En.rpt",
                    true, BoLanguages.ln_English));

            // The capacity of 1 matches the single entry added next.
            var documentAutorizationInfos = new List<DocumentAuthorizationInfo>(1);
            // The permission sits under "DORBEFEN_INVTR" and is keyed by ObjectCode.
            // RegisteredUDOCode uses the same ObjectCode, so the two must stay in step.
            documentAutorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_INVTR", BoUPTOptions.bou_FullReadNone, 4, ObjectCode));
            // Both lists are built before the UDOTable because its constructor takes them as
            // arguments.
            var fields = GetFields();
            var findColumns = GetFindColumns();

            // Being master data, rows are addressed by Code, which is why "Code" heads the find
            // columns. Logging, find, archive, delete and close are enabled, while cancel, a
            // default form and year transfer are turned off. ArchiveTableName is set because
            // CanArchive is yes. The UDO is registered under ObjectCode, the same code the
            // authorization entry uses.
            var table = new UDOTable(fields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                ReportType = new ReportTypeUDO("CostedBomReportType", string.Empty, "DORBEFEN_CBMRep", lay),
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAutorizationInfos)
            };

            return table;
        }

        /// <summary>
        /// The child is resolved from a string rather than a type, giving
        /// "CylaLia.ProcessForce.Database.Tables.Costing.CostedBillOfMaterials.LinesTable"; moving
        /// this class to another namespace changes that string too.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[]
            {
                GetType().Namespace + ".LinesTable"
            });
        }
        /// <summary>
        /// Returns 23 header fields in a fixed order. One variable is reused, but each block
        /// assigns a new UDOTableField before setting it, so fields already added are never
        /// overwritten.
        /// </summary>
        List<IUDOField> GetFields()
        {
            var fields = new List<IUDOField>();
            UDOTableField field = new UDOTableField();
            // Names are given without the "U_" prefix; the platform adds it to user fields, which
            // is why GetFindColumns uses aliases such as "U_ItemCode".
            field.SetName("ItemCode");
            field.SetDescription("Item Code");
            field.SetType(BoFieldTypes.db_Alpha);
            // Alpha fields set an edit size; here 50 characters for the item code, 20 for
            // revision, 8 for warehouse, 20 for routing and 3 for cost category.
            field.SetEditSize(50);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("RevCode");
            field.SetDescription("Revision Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("WhsCode");
            field.SetDescription("Warehouse Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(8);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("RtgCode");
            field.SetDescription("Routing Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("CostCategoryCode");
            field.SetDescription("Cost Category Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            fields.Add(field);
            field = new UDOTableField();
            // Float fields take a subtype instead of an edit size; Quantity, BatchSize and
            // CCBatchSize are quantity-typed, and Yield is percentage-typed.
            field.SetName("Quantity");
            field.SetDescription("Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("BatchSize");
            field.SetDescription("Batch Size");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("CCBatchSize");
            field.SetDescription("Cost Category Batch Size");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("Yield");
            field.SetDescription("Yield");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Percentage);
            fields.Add(field);
            field = new UDOTableField();
            // The four "Use…" fields are one-character flags with no default value set here, so a
            // new row leaves them empty until a value is written.
            field.SetName("UseRealRMCosts");
            field.SetDescription("Were Real RM Costs Used?");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("UseFGBatchSize");
            field.SetDescription("Were Final-Good Batch Size Used?");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("UseCPCosts");
            field.SetDescription("Were Own Coproducts Costs Used?");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("UseSCCosts");
            field.SetDescription("Were Own Scrap Costs Used?");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);
            field = new UDOTableField();
            // The TC amounts are stored as sum-typed floats; this class only declares them and
            // does not compute the total or the percentages.
            field.SetName("TCMaterial");
            field.SetDescription("TC Material");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("TCResources");
            field.SetDescription("TC Resources");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("TCFixedOH");
            field.SetDescription("TC Fixed O/H");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("TCVariableOH");
            field.SetDescription("TC Variable O/H");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("TCTotal");
            field.SetDescription("TC Total");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            fields.Add(field);
            field = new UDOTableField();
            // The four percentage fields cover material, resources, fixed and variable overhead;
            // none is declared for the total.
            field.SetName("TCMaterialPrct");
            field.SetDescription("TC Material Percentage");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Percentage);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("TCResourcesPrct");
            field.SetDescription("TC Resources Percentage");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Percentage);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("TCFixedOHPrct");
            field.SetDescription("TC Fixed O/H Percentage");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Percentage);
            fields.Add(field);
            field = new UDOTableField();
            field.SetName("TCVariableOHPrct");
            field.SetDescription("TC Variable O/H Percentage");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Percentage);
            fields.Add(field);
            field = new UDOTableField();
            // A memo field sets no edit size, and Remarks is the only memo field in the header.
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);
            return fields;
        }
        /// <summary>
        /// Returns Code plus 13 header fields. Each alias must equal a field name from GetFields
        /// with "U_" in front, so renaming a field there means changing its alias here. The TC
        /// amounts, TC percentages and Remarks are left out, so they cannot be used for searching.
        /// </summary>
        List<IUDOFindColumn> GetFindColumns()
        {
            var findColumns = new List<IUDOFindColumn>();
            UDOFindColumn column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_ItemCode");
            column.SetColumnDescription("Item Code");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_RevCode");
            column.SetColumnDescription("Revision Code");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_WhsCode");
            column.SetColumnDescription("Warehouse Code");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_RtgCode");
            column.SetColumnDescription("Routing Code");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_CostCategoryCode");
            column.SetColumnDescription("Cost Category Code");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Quantity");
            column.SetColumnDescription("Quantity");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_BatchSize");
            column.SetColumnDescription("Batch Size");
            findColumns.Add(column);
            column = new UDOFindColumn();
            // This description is shorter than the field's own "Cost Category Batch Size", so the
            // find list and the field show different labels.
            column.SetColumnAlias("U_CCBatchSize");
            column.SetColumnDescription("CC Batch Size");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Yield");
            column.SetColumnDescription("Yield");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_UseRealRMCosts");
            column.SetColumnDescription("Were Real RM Costs Used?");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_UseFGBatchSize");
            column.SetColumnDescription("Were Final-Good Batch Size Used?");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_UseCPCosts");
            column.SetColumnDescription("Were Own Coproducts Costs Used?");
            findColumns.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_UseSCCosts");
            column.SetColumnDescription("Were Own Scrap Costs Used?");
            findColumns.Add(column);
            return findColumns;
        }
        /// <summary>
        /// The list is empty, so no index or uniqueness rule is declared on ItemCode, RevCode or
        /// the other fields; two rows with the same values are allowed by this definition.
        /// </summary>
        List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
