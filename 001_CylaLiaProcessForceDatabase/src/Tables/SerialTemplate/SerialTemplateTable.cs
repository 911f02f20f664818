/*
 * Describes the serial template master-data object: one header table of thirteen fields, with Code
 * and U_TemplateName as find columns, no keys and no child tables. It also sets an archive table
 * and authorizations that place the object under a Process Force node. The fields form three
 * parallel groups for distribution, manufacturing and lot numbering, each with a memo template, a
 * date-format text and a numeric counter. Alongside these are a name, remarks, and a switch with a
 * procedure name. Names and codes come from the HEADER_TABLE_NAME, OBJECT_CODE,
 * HEADER_TABLE_DESCRIPTION and ARCHIVE_TABLE_NAME members.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.SerialTemplate
{
    [TableInstall]
    public partial class SerialTemplateTable : UDOManager
    {
        #region properties
        #endregion

        #region constructors
        /// <summary>
        /// The constructor only forwards the connection to UDOManager.
        /// </summary>
        public SerialTemplateTable(IUIDIConnection connection) : base(connection)
        {

        }

        #endregion
        #region methods

        protected override IUDOTable CreateUDOTable()
        {
            // Authorization entries are collected first because the AuthorizationUDO built at the
            // end takes the whole list.
            var authorizations = new List<DocumentAuthorizationInfo>();
            // The header gets its own authorization entry under the DORBEFEN_SETUP parent and is tied
            // to OBJECT_CODE. A user can be given full, read-only or no access.
            authorizations.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Serial Template Definition", "DORBEFEN_SETUP", BoUPTOptions.bou_FullReadNone, 2, new[] { OBJECT_CODE}));
            var layouts = new List<DocumentLayoutInfo>();

            // Fields, find columns and keys are built before the UDOTable because its constructor
            // takes all three, along with the name, the description and the bott_MasterData type.
            var fields = CreateFieldsForHeaderTable();
            var findColumns = CreateFindColumnsList();
            IUDOTable udoTable = new UDOTable(fields, findColumns,
                HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());
            // Every capability flag set here is on except cancel, including default form creation
            // and year transfer, and the archive table is named explicitly.
            udoTable.RegisteredUDOName = HEADER_TABLE_NAME;
            udoTable.RegisteredUDOCode = OBJECT_CODE;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tYES;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            // The object-level authorization sits under the CT_ProcessForce node, labelled Process
            // Force, with full, read-only or no access. It carries the header entry built at the
            // start of the method.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations);
            return udoTable;
        }

        /// <summary>
        /// Find columns set what the UDO search shows: the system Code column and the user field
        /// TemplateName. The database stores user fields with a U_ prefix, which is why the alias
        /// is U_TemplateName.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var retVal = new List<IUDOFindColumn>();
            IUDOFindColumn findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code");
            retVal.Add(findColumn);
            IUDOFindColumn findColumn1 = new UDOFindColumn();
            findColumn1.SetColumnAlias("U_TemplateName");
            findColumn1.SetColumnDescription("Template Name");
            retVal.Add(findColumn1);
            return retVal;
        }

        /// <summary>
        /// Returns an empty list, so no unique keys are defined on the header table.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }

        /// <summary>
        /// Builds the thirteen header fields in the order they appear in the table.
        /// </summary>
        List<IUDOField> CreateFieldsForHeaderTable()
        {
            var retVal = new List<IUDOField>();
            IUDOField udoField = new UDOTableField();
            udoField.SetName("TemplateName");
            udoField.SetDescription("Template Name");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(100);
            retVal.Add(udoField);

            IUDOField udoField1 = new UDOTableField();
            udoField1.SetName("Remarks");
            udoField1.SetDescription("Remarks");
            // Memo fields, such as Remarks and the three template fields, get no edit size because
            // db_Memo is long text.
            udoField1.SetType(BoFieldTypes.db_Memo);
            retVal.Add(udoField1);

            IUDOField udoField2 = new UDOTableField();
            // The three date-format fields, DistDtFr, MnfDtFr and LotDtFrmt, each allow 20
            // characters.
            udoField2.SetName("DistDtFr");
            udoField2.SetDescription("Dist Date Format");
            udoField2.SetType(BoFieldTypes.db_Alpha);
            udoField2.SetEditSize(20);
            retVal.Add(udoField2);

            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("DistTempl");
            udoField3.SetDescription("Dist Template");
            udoField3.SetType(BoFieldTypes.db_Memo);
            retVal.Add(udoField3);

            IUDOField udoField4 = new UDOTableField();
            // The counters are db_Numeric with an edit size of 10, a width the scenario tables
            // leave unset on their numeric fields.
            udoField4.SetName("DistCntr");
            udoField4.SetDescription("Dist Counter");
            udoField4.SetType(BoFieldTypes.db_Numeric);
            udoField4.SetEditSize(10);
            retVal.Add(udoField4);

            IUDOField udoField5 = new UDOTableField();
            udoField5.SetName("MnfCntr");
            udoField5.SetDescription("Manufacturing Counter");
            udoField5.SetType(BoFieldTypes.db_Numeric);
            udoField5.SetEditSize(10);
            retVal.Add(udoField5);

            IUDOField udoField6 = new UDOTableField();
            udoField6.SetName("MnfTempl");
            udoField6.SetDescription("Manufacturing Template");
            udoField6.SetType(BoFieldTypes.db_Memo);
            retVal.Add(udoField6);

            IUDOField udoField7 = new UDOTableField();
            udoField7.SetName("MnfDtFr");
            udoField7.SetDescription("Manufacturer Date Format");
            udoField7.SetType(BoFieldTypes.db_Alpha);
            udoField7.SetEditSize(20);
            retVal.Add(udoField7);

            IUDOField udoField8 = new UDOTableField();
            udoField8.SetName("LotCntr");
            udoField8.SetDescription("LotCounter");
            udoField8.SetType(BoFieldTypes.db_Numeric);
            udoField8.SetEditSize(10);
            retVal.Add(udoField8);

            IUDOField udoField9 = new UDOTableField();
            udoField9.SetName("LotTempl");
            udoField9.SetDescription("Lot Template");
            udoField9.SetType(BoFieldTypes.db_Memo);
            retVal.Add(udoField9);

            IUDOField udoField10 = new UDOTableField();
            udoField10.SetName("LotDtFrmt");
            udoField10.SetDescription("Lot Date Format");
            udoField10.SetType(BoFieldTypes.db_Alpha);
            udoField10.SetEditSize(20);
            retVal.Add(udoField10);

            IUDOField udoField11 = new UDOTableField();
            // UseProcedure is a one-character switch that defaults to N. ProcedureName holds up to
            // 50 characters and has no default.
            udoField11.SetName("UseProcedure");
            udoField11.SetDescription("Use Procedure");
            udoField11.SetType(BoFieldTypes.db_Alpha);
            udoField11.SetEditSize(1);
            udoField11.DefaultValue = "N";
            retVal.Add(udoField11);

            IUDOField udoField12 = new UDOTableField();
            udoField12.SetName("ProcedureName");
            udoField12.SetDescription("Procedure Name");
            udoField12.SetType(BoFieldTypes.db_Alpha);
            udoField12.SetEditSize(50);
            retVal.Add(udoField12);

            return retVal;
        }

        /// <summary>
        /// The empty array adds nothing, so the object ends up with no child tables, the same
        /// result as the empty SetChildTables overrides in the scenario tables.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[] {});
        }
                #endregion
    }
}
