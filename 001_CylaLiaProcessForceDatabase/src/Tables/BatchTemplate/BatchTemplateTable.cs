/*
 * Defines the batch template master-data object and its table layout. CreateUDOTable builds the
 * header fields, two find columns and an empty key list, then passes them into a UDOTable
 * registered under OBJECT_CODE. It then sets the archive table and a single authorization entry on
 * that table. Archive, close, default form, delete, find, log and year transfer are switched on,
 * and cancel is switched off. No child tables are declared, and nothing runs after a table update.
 */
using SAPbobsCOM;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.BatchTemplate
{
    [TableInstall]
    public partial class BatchTemplateTable : UDOManager
    {
        /// <summary>
        /// Hands the connection straight to the base class; this class adds no state of its own.
        /// </summary>
        public BatchTemplateTable(CylaLia.Core.Connection.IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// The helpers must run before the UDOTable constructor because their results are passed
        /// into it. The properties set afterwards only adjust the object that is returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The entry uses option set bou_FullReadNone and level 3, and it links only
            // OBJECT_CODE, so these rights govern this one object.
            List<DocumentAuthorizationInfo> _authorizations = new List<DocumentAuthorizationInfo>();
            // This authorization sits under the shared "DORBEFEN_SETUP" parent, with the same
            // "CT_ProcessForce" root used by the bill of materials.
            _authorizations.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Batch Template Definition", "DORBEFEN_SETUP", BoUPTOptions.bou_FullReadNone, 3, new string[] { OBJECT_CODE }));
            List<DocumentLayoutInfo> lLayoutInfos = new List<DocumentLayoutInfo>();

            List<IUDOField> mNestedTableFields = CreateFieldsForHeaderTable();

            List<IUDOFindColumn> _findColumns = CreateFindColumnsList();
            
            // The key list from CreateKeys is empty, so no extra index is declared on the header
            // table.
            IUDOTable nestedTable = new UDOTable(mNestedTableFields, _findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());

            // The registered name reuses HEADER_TABLE_NAME, so the object and its table share one
            // name.
            nestedTable.RegisteredUDOName = HEADER_TABLE_NAME;
            nestedTable.RegisteredUDOCode = OBJECT_CODE;
            nestedTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tYES;
            nestedTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            nestedTable.CanClose = SAPbobsCOM.BoYesNoEnum.tYES;
            nestedTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tYES;
            nestedTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            nestedTable.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            nestedTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            nestedTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tYES;

            nestedTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            nestedTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, _authorizations);

            return nestedTable;
        }

        /// <summary>
        /// Exposes Code and U_TemplateName in the find dialog; U_TemplateName is the TemplateName
        /// field defined below with the user-field prefix.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> _findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn FindCoulmnPrimaryKey = new UDOFindColumn();
            FindCoulmnPrimaryKey.SetColumnAlias("Code");
            FindCoulmnPrimaryKey.SetColumnDescription("Code");

            _findColumns.Add(FindCoulmnPrimaryKey);

            IUDOFindColumn FindCoulmnPrimaryKey2 = new UDOFindColumn();
            FindCoulmnPrimaryKey2.SetColumnAlias("U_TemplateName");
            FindCoulmnPrimaryKey2.SetColumnDescription("Template Name");

            _findColumns.Add(FindCoulmnPrimaryKey2);
            return _findColumns;
        }

        /// <summary>
        /// Returns an empty list. No unique index is built, so two records with the same template
        /// name are not blocked by a key.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }
        /// <summary>
        /// TemplateName is alpha 100 and Template is a memo. The Supp fields form a parallel set in
        /// which SuppDateFormat and SuppCounter match DateFormat and Counter in type and size,
        /// while SuppTemplate is alpha 254 rather than a memo.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> mNestedTableFields = new List<IUDOField>();

            IUDOField nestedTablePrimaryKey = new UDOTableField();
            nestedTablePrimaryKey.SetName("TemplateName");
            nestedTablePrimaryKey.SetDescription("Template Name");
            nestedTablePrimaryKey.SetType(BoFieldTypes.db_Alpha);
            nestedTablePrimaryKey.SetEditSize(100);
            mNestedTableFields.Add(nestedTablePrimaryKey);
            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            mNestedTableFields.Add(Remarks);
            IUDOField Template = new UDOTableField();
            Template.SetName("Template");
            Template.SetDescription("Tempate");
            Template.SetType(BoFieldTypes.db_Memo);
            Template.DefaultValue = "";
            mNestedTableFields.Add(Template);
            IUDOField DateFormat = new UDOTableField();
            DateFormat.SetName("DateFormat");
            DateFormat.SetDescription("Date Format");
            DateFormat.SetType(BoFieldTypes.db_Alpha);
            DateFormat.SetEditSize(20);
            mNestedTableFields.Add(DateFormat);
            IUDOField Counter = new UDOTableField();
            Counter.SetName("Counter");
            Counter.SetDescription("Counter");
            // Counter is numeric with an edit size of 11, the same size as SuppCounter.
            Counter.SetType(BoFieldTypes.db_Numeric);
            Counter.SetEditSize(11);
            mNestedTableFields.Add(Counter);
            IUDOField SuppTemplate = new UDOTableField();
            SuppTemplate.SetName("SuppTemplate");
            SuppTemplate.SetDescription("Supp Tempate");
            SuppTemplate.SetType(BoFieldTypes.db_Alpha);
            SuppTemplate.SetEditSize(254);
            SuppTemplate.DefaultValue = "''";
            mNestedTableFields.Add(SuppTemplate);
            IUDOField SuppDateFormat = new UDOTableField();
            SuppDateFormat.SetName("SuppDateFormat");
            SuppDateFormat.SetDescription("Supp Date Format");
            SuppDateFormat.SetType(BoFieldTypes.db_Alpha);
            SuppDateFormat.SetEditSize(20);
            mNestedTableFields.Add(SuppDateFormat);
            IUDOField SuppCounter = new UDOTableField();
            SuppCounter.SetName("SuppCounter");
            SuppCounter.SetDescription("Supp Counter");
            SuppCounter.SetType(BoFieldTypes.db_Numeric);
            SuppCounter.SetEditSize(11);
            mNestedTableFields.Add(SuppCounter);
            return mNestedTableFields;
        }

        /// <summary>
        /// Left empty, so moving between versions runs no extra step for this table.
        /// </summary>
        public override void AfterUpdateTable(double current_version, double Final_Version, object Obj)
        {
        }
        /// <summary>
        /// An empty array is added, so the object has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[] {
            }
           );
        }
    }
}
