/*
 * Defines the reason-code master-data object for installation. CreateUDOTable builds four header
 * fields and two find columns through the private helpers, then wraps them in a UDOTable
 * registered under TableName and ObjectCode. The class keeps no state of its own, and each helper
 * builds a fresh list on every call.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using UDFConstants = CylaLia.Core.DI.Database.SystemObjects.UserDefinedField.Constants;
namespace CylaLia.ProcessForce.Database.Tables.ReasonCodes
{
    /// <summary>
    /// Reason codes are master data; each code belongs to a reason group.
    /// </summary>
    [TableInstall]
    public partial class ReasonCodesTable : UDOManager
    {
        public ReasonCodesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// No child tables are set up, so a reason code is a single header row with no lines.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// The two helper calls can run in either order, since each only builds its own list.
        /// Logging, find, archive, delete and close are enabled; cancel, default form and year
        /// transfer are not.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fieldCollection = CreateFieldsForHeaderTable();
            var findColumnList = CreateFindColumnsList();
            var udo = new UDOTable(fieldCollection, findColumnList, TableName, TableDescription, BoUTBTableType.bott_MasterData)
                         {
                             RegisteredUDOName = TableName,
                             RegisteredUDOCode = ObjectCode,
                             CanLog = BoYesNoEnum.tYES,
                             CanFind = BoYesNoEnum.tYES,
                             CanArchive = BoYesNoEnum.tYES,
                             CanCancel = BoYesNoEnum.tNO,
                             CanDelete = BoYesNoEnum.tYES,
                             CanClose = BoYesNoEnum.tYES,
                             CanCreateDefaultForm = BoYesNoEnum.tNO,
                             CanYearTransfer = BoYesNoEnum.tNO,
                             ArchiveTableName = "DORBEFEN_AORSCD"
                         };
            
            return udo;
        }
            
            
        /// <summary>
        /// Find aliases carry the U_ prefix that SAP Business One puts on user-defined field
        /// columns. These two point at the ReasonCode and ReasonGroup fields built below, so a
        /// record can be looked up by either.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var columnCollection = new List<IUDOFindColumn>();

            IUDOFindColumn _column3 = new UDOFindColumn();
            _column3.SetColumnAlias("U_ReasonCode");
            _column3.SetColumnDescription("ReasonCode");
            columnCollection.Add(_column3);

            IUDOFindColumn _column4 = new UDOFindColumn();
            _column4.SetColumnAlias("U_ReasonGroup");
            _column4.SetColumnDescription("ReasonGroup");
            columnCollection.Add(_column4);
            return columnCollection;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fieldList = new List<IUDOField>();

            // The code is a short alphanumeric key of at most 8 characters.
            IUDOField field1 = new UDOTableField();
            field1.SetName("ReasonCode");
            field1.SetDescription("ReasonCode");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(8);
            fieldList.Add(field1);

            // ReasonDesc holds up to 254 characters, the same as the reason group's description.
            IUDOField field2 = new UDOTableField();
            field2.SetName("ReasonDesc");
            field2.SetDescription("ReasonDescription");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(254);
            fieldList.Add(field2);
            
            // ReasonGroup has the same size of 8 as ReasonGrpCode in the reason-group table, so
            // any group code fits. Nothing here checks that the group exists.
            IUDOField field3 = new UDOTableField();
            field3.SetName("ReasonGroup");
            field3.SetDescription("ReasonGroup");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(8);
            fieldList.Add(field3);
            
            // Remarks is a memo field, so no edit size is set for it.
            IUDOField field4 = new UDOTableField();
            field4.SetName("Remarks");
            field4.SetDescription("Remarks");
            field4.SetType(BoFieldTypes.db_Memo);

            fieldList.Add(field4);
            return fieldList;
        }
    }
}
