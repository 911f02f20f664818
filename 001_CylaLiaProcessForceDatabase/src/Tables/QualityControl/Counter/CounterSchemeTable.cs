/*
 * Defines a master-data UDO for counter schemes with fifteen user fields, a find list of sixteen
 * columns, no extra keys and one authorization entry under a parent group. CreateUDOTable collects
 * the pieces from GetFields, GetFindColumns and CreateKeysCollection, then sets the object's
 * capabilities before returning the table to the UDOManager base. Most fields are single-character
 * text, two hold quantities and one holds free-text remarks. Four fields start with a default
 * value, and no child tables are declared.
 */
using System.Collections.Generic;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Counter
{
    [TableInstall]
    internal partial class CounterSchemeTable : UDOManager
    {
        public CounterSchemeTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The one entry collected here is passed to the AuthorizationUDO that is assigned at
            // the end of this method.
            var auth = new List<DocumentAuthorizationInfo>();
            // The object code is passed as the authorized object, so the permission applies to
            // this UDO; the number 4 and "DORBEFEN_INVTR" are passed through as given.
            auth.Add(new DocumentAuthorizationInfo(TableName, "Counter Scheme", "DORBEFEN_INVTR", BoUPTOptions.bou_FullReadNone, 4, new string[] { ObjectCode }));
            // As master data, the table gets the standard Code and Name columns, which is why
            // GetFindColumns can list them without a U_ prefix. The key list from
            // CreateKeysCollection is empty, so this call adds no index.
            var table = new UDOTable(GetFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            table.RegisteredUDOCode = ObjectCode;
            table.RegisteredUDOName = TableName;
            table.ArchiveTableName = ArchiveTableName;
            table.CanLog = BoYesNoEnum.tYES;
            // Find, archive, delete and close are switched on. Cancel, the generated default form
            // and year transfer are switched off.
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // The authorization sits under the parent id "CT_ProcessForce" and uses the same full,
            // read and none option set as the entry built in auth.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, auth);
            return table;
        }

        protected override void SetChildTables()
        {
            // No childs
        }

        /// <summary>
        /// Each field gets a fresh UDOTableField, so setting one field's name or default does not
        /// touch an entry already in the list. Names are given without the U_ prefix that the find
        /// columns below use.
        /// </summary>
        List<IUDOField> GetFields()
        {
            var result = new List<IUDOField>();
            var field = new UDOTableField();

            // Type
            field.SetName("Type");
            field.SetDescription("Type");
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(3);
            // Type is three characters long, and a new scheme record takes "OCC" when no value is
            // given.
            field.DefaultValue = "OCC";
            result.Add(field);

            // Value
            field = new UDOTableField();
            field.SetName("Value");
            field.SetDescription("Value");
            field.SetType(BoFieldTypes.db_Float);
            // The st_Quantity subtype gives this float the platform's quantity precision and
            // formatting instead of plain number handling.
            field.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(field);

            // UoMType
            field = new UDOTableField();
            field.SetName("UoMType");
            field.SetDescription("UoM Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            // UoMType is a single character with default "T", one of the four fields here that has
            // a default.
            field.DefaultValue = "T";
            result.Add(field);

            // PenaltyQcTest
            field = new UDOTableField();
            field.SetName("PenaltyQcTest");
            field.SetDescription("Penalty QC Test");
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
            result.Add(field);

            // PenaltyCounterVal
            field = new UDOTableField();
            field.SetName("PenaltyCounterVal");
            field.SetDescription("Penalty Counter Value");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(field);

            // QcDocument
            field = new UDOTableField();
            field.SetName("QcDocument");
			field.SetDescription("QC Document");
            field.SetEditSize(2);
            field.SetType(BoFieldTypes.db_Alpha);
			field.DefaultValue = "QT";
            result.Add(field);

            // GoodsReceiptPo
            field = new UDOTableField();
            field.SetName("GoodsReceiptPo");
            field.SetDescription("Goods Receipt PO");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
			// GoodsReceiptPo defaults to "Y", so new schemes start with this single-character flag
			// set to that value.
			field.DefaultValue = "Y";
            result.Add(field);

            // BusinessPartner
            field = new UDOTableField();
            field.SetName("BusinessPartner");
            field.SetDescription("This is a new field");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            result.Add(field);

            // TransactionType
            field = new UDOTableField();
            field.SetName("TransactionType");
            field.SetDescription("Transaction Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            result.Add(field);

            // Item
            field = new UDOTableField();
            field.SetName("Item");
            field.SetDescription("Item");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            result.Add(field);

            // Revision
            field = new UDOTableField();
            field.SetName("Revision");
            field.SetDescription("Revision");
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
            result.Add(field);

            // TestProtocol
            field = new UDOTableField();
            field.SetName("TestProtocol");
            field.SetDescription("Test Protocol");
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
            result.Add(field);

            // Batch
            field = new UDOTableField();
            field.SetName("Batch");
            field.SetDescription("Batch");
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
            result.Add(field);

            // Serial
            field = new UDOTableField();
            field.SetName("Serial");
            field.SetDescription("Serial");
            field.SetType(BoFieldTypes.db_Alpha);
			field.SetEditSize(1);
            result.Add(field);

            // Remarks
            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            // Memo fields take no edit size. Remarks is the only field here that is left out of
            // the find list below.
            field.SetType(BoFieldTypes.db_Memo);
            result.Add(field);
      
            return result;
        }

        /// <summary>
        /// Each alias names a database column. Code and Name are the master-data system columns,
        /// and every other alias is a field from GetFields with the U_ prefix the platform adds to
        /// user fields. If a field is renamed above, its alias here has to change with it.
        /// </summary>
        List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();
            var column = new UDOFindColumn();

            // Code
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            columns.Add(column);

            // Name
            column = new UDOFindColumn();
            column.SetColumnAlias("Name");
            column.SetColumnDescription("Name");
            columns.Add(column);
            
            // Type
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Type");
            column.SetColumnDescription("Type");
            columns.Add(column);
            // Value
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Value");
            column.SetColumnDescription("Value");
            columns.Add(column);
            // UoMType
            column = new UDOFindColumn();
            column.SetColumnAlias("U_UoMType");
            column.SetColumnDescription("UoM Type");
            columns.Add(column);
            // GoodsReceiptPo
            column = new UDOFindColumn();
            column.SetColumnAlias("U_GoodsReceiptPo");
            column.SetColumnDescription("Goods Receipt PO");
            columns.Add(column);
            // PenaltyQcTest
            column = new UDOFindColumn();
            column.SetColumnAlias("U_PenaltyQcTest");
            column.SetColumnDescription("Penalty QC Test");
            columns.Add(column);
            // PenaltyCounterVal
            column = new UDOFindColumn();
            column.SetColumnAlias("U_PenaltyCounterVal");
            column.SetColumnDescription("Penalty Counter Value");
            columns.Add(column);
            // QcDocument
            column = new UDOFindColumn();
            column.SetColumnAlias("U_QcDocument");
            column.SetColumnDescription("QC Document");
            columns.Add(column);
            // BusinessPartner
            column = new UDOFindColumn();
            column.SetColumnAlias("U_BusinessPartner");
            column.SetColumnDescription("Business Partner");
            columns.Add(column);
            // TransactionType
            column = new UDOFindColumn();
            column.SetColumnAlias("U_TransactionType");
            column.SetColumnDescription("Transaction Type");
            columns.Add(column);
            // Item
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Item");
            column.SetColumnDescription("Item");
            columns.Add(column);
            // Revision
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Revision");
            column.SetColumnDescription("Revision");
            columns.Add(column);
            // TestProtocol
            column = new UDOFindColumn();
            column.SetColumnAlias("U_TestProtocol");
            column.SetColumnDescription("Test Protocol");
            columns.Add(column);
            // Batch
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Batch");
            column.SetColumnDescription("Batch");
            columns.Add(column);
            // Serial
            column = new UDOFindColumn();
            column.SetColumnAlias("U_Serial");
            column.SetColumnDescription("Serial");
            columns.Add(column);
            return columns;
        }

        /// <summary>
        /// Returns an empty list, so apart from the Code key the scheme table has no index. Nothing
        /// stops two schemes from holding the same field values.
        /// </summary>
        List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
