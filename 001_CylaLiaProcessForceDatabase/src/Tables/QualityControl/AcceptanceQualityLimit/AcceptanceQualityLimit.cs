/*
 * Defines the acceptance quality limit master-data UDO and its installation settings.
 * CreateUDOTable takes three header fields, four find columns and one unique key from the private
 * builders, and names the object by TableName and ObjectCode. It also attaches one authorization
 * entry in the DORBEFEN_QCSET group beneath the CT_ProcessForce parent. Records can be deleted,
 * found and logged, but not archived, cancelled or closed, and no default form is generated.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// Master-data UDO for acceptance quality limits, filed under the DORBEFEN_QCSET authorization
    /// group rather than the complaint group.
    /// </summary>
    [TableInstall]
    public partial class AcceptanceQualityLimit : UDOManager
    {
        public AcceptanceQualityLimit(IUIDIConnection connection) : base(connection) { }
        protected override IUDOTable CreateUDOTable()
        {
            // The authorization entry lists ObjectCode, which is also the value registered as
            // RegisteredUDOCode below, so the entry and the object carry the same code.
            List<DocumentAuthorizationInfo> authorizationInfos = new List<DocumentAuthorizationInfo>();
            authorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));

            IUDOTable udoTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, DefineKeys());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The entry list goes under the CT_ProcessForce parent with bou_FullReadNone, the same
            // parent and option used by the complaint tables.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfos);
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// The user fields Code and Name share their names with the table's built-in columns. Code
        /// holds up to 50 characters, Name up to 100, and Remarks is a memo with no edit size set.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField field = (IUDOField)new UDOTableField();
            field.SetName("Code");
            field.SetDescription("Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            IUDOField field1 = (IUDOField)new UDOTableField();
            field1.SetName("Name");
            field1.SetDescription("Name");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(100);
            fields.Add(field1);

            IUDOField field2 = (IUDOField)new UDOTableField();
            field2.SetName("Remarks");
            field2.SetDescription("Remarks");
            field2.SetType(BoFieldTypes.db_Memo);
            fields.Add(field2);

            return fields;
        }

        /// <summary>
        /// The built-in Code and the user field U_Code both appear and both carry the description
        /// Code. The user fields are addressed here with the U_ prefix that the header definitions
        /// leave off.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            IUDOFindColumn column = (IUDOFindColumn)new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            columns.Add(column);

            IUDOFindColumn column1 = (IUDOFindColumn)new UDOFindColumn();
            column1.SetColumnAlias("U_Code");
            column1.SetColumnDescription("Code");
            columns.Add(column1);

            IUDOFindColumn column2 = (IUDOFindColumn)new UDOFindColumn();
            column2.SetColumnAlias("U_Name");
            column2.SetColumnDescription("Name");
            columns.Add(column2);

            IUDOFindColumn column3 = (IUDOFindColumn)new UDOFindColumn();
            column3.SetColumnAlias("U_Remarks");
            column3.SetColumnDescription("Remarks");
            columns.Add(column3);

            return columns;
        }

        /// <summary>
        /// A single key named Index over Code, marked unique, so a second record with a Code value
        /// that is already stored is refused.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            List<IUDOTableKey> udoTableKeyList = new List<IUDOTableKey>();
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, new string[] { "Code" });
            udoTableKey.Unique = BoYesNoEnum.tYES;
            udoTableKeyList.Add(udoTableKey);


            return udoTableKeyList;
        }
    }
}
