/*
 * Declares the weight document header as a document-type user-defined object that holds the weight
 * document lines. CreateUDOTable builds the header fields and a DocNum find column, and passes no
 * keys. It then sets the object options: series numbering, find and change log are on; archive,
 * cancel, close, delete, year transfer and the default form are off. It also adds an authorization
 * entry under the shared "CT_ProcessForce" group. SetChildTables attaches WeightDocumentLineTable
 * by class name, which links the header to its lines.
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
    /// <c>WeightDocumentTable</c> is a declaration class used to create a document type table and all it's related db objects
    /// used to handle Weight Document.
    /// <remarks>This class should be used along with definition of <c>WeightDocumentLineTable</c> class.</remarks>
    /// </summary>
    /// <see cref="WeightDocumentLineTable"/>
    [TableInstall]
    partial class WeightDocumentTable : UDOManager
    {
        // Constructor
        #region Constructors
        public WeightDocumentTable(IUIDIConnection connection) : base(connection) { }
        #endregion

        #region Methods (1)
        /// <summary>
        /// Assembles the header table definition. Authorization data is prepared first, then the
        /// table, then options. Authorizations are attached last, just before the table is
        /// returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentLayoutInfo> documentLayoutInfos = new List<DocumentLayoutInfo>();

            List<DocumentAuthorizationInfo> docsAuth = new List<DocumentAuthorizationInfo>();
            // Weight documents share the Process Force authorization group but use their own
            // "DORBEFEN_MORSS" permission.
            docsAuth.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME,
                                   HEADER_TABLE_DESCRIPTION,
                                   "DORBEFEN_MORSS",
                                   BoUPTOptions.bou_FullReadNone,
                                   4, new string[] { OBJECT_CODE }));

            var headersFields = CreateFieldsForHeaderTable();
            var findCols = CreateFindColumnsList();

            // A bott_Document table receives SAP Business One's document system columns, such as
            // DocEntry and DocNum. The DocNum find column and ManageSeries depend on those
            // columns.
            IUDOTable table = new UDOTable(headersFields, findCols, HEADER_TABLE_NAME,
                                  HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_Document, CreateKeys());

            table.RegisteredUDOName = OBJECT_NAME;
            table.RegisteredUDOCode = OBJECT_CODE;

            // Cancel, close and delete are switched off at the object level. The only closed state
            // the table itself holds is therefore the Status value "CL".
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tNO;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanYearTransfer = BoYesNoEnum.tNO;

            // With ManageSeries on, DocNum is drawn from a numbering series rather than entered by
            // hand.
            table.ManageSeries = BoYesNoEnum.tYES;
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;

            // Wraps the single permission entry in the "CT_ProcessForce" group named "Process
            // Force". WordbookTable uses the same group id and name, so both permissions appear
            // under one group.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, docsAuth);

            return table;
        }
        /// <summary>
        /// The only find column is DocNum, a system column that needs no U_ prefix.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findCols = new List<IUDOFindColumn>();
            IUDOFindColumn col1 = new UDOFindColumn();
            col1.SetColumnAlias("DocNum");
            col1.SetColumnDescription("Document Number");
            findCols.Add(col1);
            return findCols;
        }

        /// <summary>
        /// Returns an empty list, so no indexes are declared on the header table.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            List<IUDOTableKey> keyList = new List<IUDOTableKey>();

            return keyList;
        }
        /// <summary>
        /// Builds the seven header fields in order, each as its own UDOTableField instance.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> Fields = new List<IUDOField>();

            IUDOField field1 = new UDOTableField();
            field1.SetName("Remarks");
            field1.SetDescription("Remarks");
            field1.SetType(BoFieldTypes.db_Memo);
            Fields.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("Status");
            field2.SetDescription("Weight Document Status");
            field2.SetType(BoFieldTypes.db_Alpha);
            // The size of 2 fits the two-letter codes "ST", "FN" and "CL", which are the only
            // valid values. New documents default to "ST".
            field2.SetEditSize(2);
            field2.DefaultValue = "ST";
            field2.ValidValuesMD.Add("ST", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_STARTED"));
            field2.ValidValuesMD.Add("FN", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_FINISHED"));
            field2.ValidValuesMD.Add("CL", Translation.GetTranslatedMessage("DORBEFEN_DT_STATUS_CLOSED"));
            Fields.Add(field2);
            
            IUDOField field3 = new UDOTableField();
            field3.SetName("EmpID");
            field3.SetDescription("Employee ID");
            field3.SetType(BoFieldTypes.db_Numeric);
            field3.SetEditSize(11);
            Fields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("Source");
            // The stored field is named Source, while the description shown to users is "Employee
            // Task Code".
            field4.SetDescription("Employee Task Code");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(50);
            Fields.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("BaseRscLineNum");
            field5.SetDescription("Base Resource Line Number");
            field5.SetType(BoFieldTypes.db_Numeric);
            field5.SetEditSize(11);
            Fields.Add(field5);

            IUDOField field6 = new UDOTableField();
            field6.SetName("MorEntry");
            field6.SetDescription("Manufacturing Order");
            // MorEntry, like EmpID and BaseRscLineNum, is a numeric field of size 11.
            field6.SetType(BoFieldTypes.db_Numeric);
            field6.SetEditSize(11);
            Fields.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("TerminalID");
            field7.SetDescription("Computer Name");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(200);
            Fields.Add(field7);

            return Fields; 
        }
        protected override void SetChildTables()
        {
            // The child is named by a string rather than a type, so renaming
            // WeightDocumentLineTable without updating this string would break the link.
            this.ChildTablesClasses.AddRange(new string[] { "WeightDocumentLineTable"});
        }
        #endregion
    }
}
