/*
 * Defines the licence plate header as a master-data table and names the line tables beneath it.
 * CreateUDOTable assembles seven header fields, six find columns and a unique key on LplCode. It
 * enables series numbering and find, and attaches an authorization that wraps one document
 * authorization entry tied to ObjectCode. SetChildTables lists three line table classes by name.
 * Table name, code and description all come from the inherited TableName, ObjectCode and
 * TableDescription.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Resource;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.LicencePlate
{
    public class LicencePlateTable : UDOManager
    {
        public LicencePlateTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The document entry is built first because AuthorizationUDO at the end takes this
            // list. Both this entry and AuthorizationUDO use the id "CT_ProcessForce"; keep the
            // two strings equal when changing either.
            var documentsAuthorizations = new List<DocumentAuthorizationInfo>();
            documentsAuthorizations.Add(new DocumentAuthorizationInfo(TableName, "Licence Plate",
                    "CT_ProcessForce", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));
            // The header uses the UDOTable overload that also takes find columns, which pairs with
            // CanFind being on below; the line tables use the overload without them.
            var table = new UDOTable(CreateFieldsForHeaderTable(), CreateFindColumnsList(), TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Series numbering is switched on here only; none of the line tables set ManageSeries.
            table.ManageSeries = BoYesNoEnum.tYES;

            // Archived headers go to DORBEFEN_ALPL; the item and batch line tables archive to
            // DORBEFEN_ALPL1 and DORBEFEN_ALPL2.
            table.ArchiveTableName = "DORBEFEN_ALPL";
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentsAuthorizations);
            return table;
       }
        /// <summary>
        /// Aliases are database column names: user fields carry the U_ prefix (U_LplCode for the
        /// LplCode field), while Code is the table's own system column. LplGrpCode and GrossWgt are
        /// not offered as find columns.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var FindCols = new List<IUDOFindColumn>();
            var FindCol = new UDOFindColumn();
            FindCol.SetColumnAlias("Code");
            FindCol.SetColumnDescription("Code");
            FindCols.Add(FindCol);

            var FindCol2 = new UDOFindColumn();
            FindCol2.SetColumnAlias("U_LplCode");
            FindCol2.SetColumnDescription("License Plate Code");
            FindCols.Add(FindCol2);

            var FindCol3 = new UDOFindColumn();
            FindCol3.SetColumnAlias("U_Name");
            FindCol3.SetColumnDescription("License Plate Name");
            FindCols.Add(FindCol3);

            var FindCol4 = new UDOFindColumn();
            FindCol4.SetColumnAlias("U_Status");
            FindCol4.SetColumnDescription("Status");
            FindCols.Add(FindCol4);

            var FindCol5 = new UDOFindColumn();
            FindCol5.SetColumnAlias("U_WhsCode");
            FindCol5.SetColumnDescription("Warehouse Code");
            FindCols.Add(FindCol5);

            var FindCol6 = new UDOFindColumn();
            FindCol6.SetColumnAlias("U_Remarks");
            FindCol6.SetColumnDescription("Remarks");
            FindCols.Add(FindCol6);

            return FindCols;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var headerFields = new List<IUDOField>();
            IUDOField udoField = new UDOTableField();

            udoField.SetName("LplCode");
            udoField.SetDescription("License Plate Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            // The item and batch line tables of this object use the same width 30 for their
            // LplCode.
            udoField.SetEditSize(30);
            headerFields.Add(udoField);

            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("Name");
            udoField2.SetDescription("Name");
            // Names of up to 20 characters fit this column.
            udoField2.SetEditSize(20);
            udoField2.SetType(BoFieldTypes.db_Alpha);
            headerFields.Add(udoField2);

            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("Status");
            udoField3.SetDescription("Status");
            // No value list is set, so Status takes any text of up to 10 characters.
            udoField3.SetEditSize(10);
            udoField3.SetType(BoFieldTypes.db_Alpha);
            headerFields.Add(udoField3);

            IUDOField udoField4 = new UDOTableField();
            udoField4.SetName("LplGrpCode");
            udoField4.SetDescription("License Plate Group Code");
            udoField4.SetType(BoFieldTypes.db_Alpha);
            udoField4.SetEditSize(20);
            headerFields.Add(udoField4);

            IUDOField udoField5 = new UDOTableField();
            udoField5.SetName("WhsCode");
            udoField5.SetDescription("Warehouse");
            udoField5.SetType(BoFieldTypes.db_Alpha);
            // Warehouse codes of up to 8 characters fit this column.
            udoField5.SetEditSize(8);
            headerFields.Add(udoField5);

            IUDOField udoField6 = new UDOTableField();
            udoField6.SetName("Remarks");
            udoField6.SetDescription("Remarks");
            // Memo type has no edit size set, so remarks are not held to a fixed short width.
            udoField6.SetType(BoFieldTypes.db_Memo);
            headerFields.Add(udoField6);

            IUDOField udoField7 = new UDOTableField();
            udoField7.SetName("GrossWgt");
            udoField7.SetDescription("Gross weight");
            udoField7.SetType(BoFieldTypes.db_Float);
            // Measurement subtype for the weight; no edit size is set on this field.
            udoField7.SetSubType(BoFldSubTypes.st_Measurement);
            headerFields.Add(udoField7);

            return headerFields;
        }
        protected override void SetChildTables()
        {
            // The children are named as strings, so the compiler does not check them, and renaming
            // one of these classes leaves this list stale. AddRange appends, so each call adds the
            // three names again.
            this.ChildTablesClasses.AddRange(new[] { "LicencePlateItemsTable", "LicencePlateBatchNumbersTable","LicencePlateSerialNumbersTable"});
        }
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Unique on LplCode alone: two plates can never share a plate code.
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, new string[] { "LplCode" });
            udoTableKey.Unique = BoYesNoEnum.tYES;
            keys.Add(udoTableKey);
            return keys;
        }
    }
}
