/*
 * Sets up a master-data UDO for qualification records. Each record carries a numeric Rating and a
 * memo Remarks field. CreateUDOTable gathers the fields, the find columns and an empty key list,
 * then sets the capability flags. It also adds an authorization tree that places this object under
 * the "CT_ProcessForce" group.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Qualification
{
    [TableInstall]
    internal partial class QualificationTable: UDOManager
    {
        public QualificationTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Holds one authorization entry. It links this table's name, description and
            // ObjectCode to the parent id "DORBEFEN_INVTR", using the option and number values
            // exactly as given.
            var autorizations= new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_INVTR", BoUPTOptions.bou_FullReadNone, 4, new string[]{ObjectCode})
            };

            var fields = GetFields();
            var findColumns=GetFindColumns();

            // Master data gives the table built-in Code and Name columns. That is why the find
            // columns can search on them without defining them as fields.
            var result = new UDOTable(fields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            result.RegisteredUDOCode = ObjectCode;
            result.RegisteredUDOName = TableName;
            result.ArchiveTableName = ArchiveTableName;
            result.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            // Find is enabled, so the columns from GetFindColumns take effect. Cancel, close,
            // default form and year transfer are switched off. Archive, log and delete are
            // switched on.
            result.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanArchive = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // The group-level authorization wraps the entry list built above. The nested entry and
            // the group share the same option, bou_FullReadNone.
            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, autorizations);
            return result;
        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> GetFields()
        {
            var result=new List<IUDOField>();

            UDOTableField rating = new UDOTableField();
            rating.SetName("Rating");
            rating.SetDescription("Rating");
            rating.SetType(BoFieldTypes.db_Numeric);
            // The numeric Rating has no subtype and no edit size, unlike the numeric fields in the
            // line tables.
            rating.SetSubType(BoFldSubTypes.st_None);
            result.Add(rating);

            UDOTableField remarks=new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            result.Add(remarks);

            return result;

        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var result = new List<IUDOFindColumn>();

            UDOFindColumn findColumnCode = new UDOFindColumn();
            findColumnCode.SetColumnAlias("Code");
            findColumnCode.SetColumnDescription("Code");
            result.Add(findColumnCode);

            UDOFindColumn findColumnName = new UDOFindColumn();
            findColumnName.SetColumnAlias("Name");
            findColumnName.SetColumnDescription("Name");
            result.Add(findColumnName);

            UDOFindColumn findColumnRating = new UDOFindColumn();
            // A user field is found by its column alias with the "U_" prefix. This alias must stay
            // in step with the "Rating" name set in GetFields.
            findColumnRating.SetColumnAlias("U_Rating");
            findColumnRating.SetColumnDescription("Rating");
            result.Add(findColumnRating);


            return result;

        }

        /// <summary>
        /// Returns an empty list, so no index is created for this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }

    }
}
