/*
 * Defines the reason-group master-data object that reason codes point to. CreateUDOTable gathers a
 * two-field header and a one-column find list and registers them under TableName and ObjectCode.
 * Logging, find, archive, delete and close are allowed. No child tables and no state are kept.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using UDFConstants = CylaLia.Core.DI.Database.SystemObjects.UserDefinedField.Constants;

namespace CylaLia.ProcessForce.Database.Tables.ReasonGroups
{
    [TableInstall]
    public partial class ReasonGroupsTable : UDOManager
    {
        public ReasonGroupsTable(IUIDIConnection connection)
            : base(connection)
        {
        }
        
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Archived rows go to the table named in ArchiveTableName. Cancel, year transfer and a
        /// generated default form are turned off.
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
                             ArchiveTableName = "DORBEFEN_ARSGRP"
            };
            return udo;
        }
        /// <summary>
        /// Only the group code can be searched on; the description field is not offered as a find
        /// column. The alias carries the U_ prefix of user-defined field columns, matching the
        /// ReasonGrpCode field below.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var columnCollection = new List<IUDOFindColumn>();

            IUDOFindColumn _column3 = new UDOFindColumn();
            _column3.SetColumnAlias("U_ReasonGrpCode");
            _column3.SetColumnDescription("Opis Pola");
            columnCollection.Add(_column3);
            return columnCollection;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fieldList = new List<IUDOField>();
            // The group code is limited to 8 characters, the same size as the ReasonGroup field of
            // the reason-code table.
            IUDOField field1 = new UDOTableField();
            field1.SetName("ReasonGrpCode");
            field1.SetDescription("ReasonGroupCode");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(8);
            fieldList.Add(field1);
            IUDOField field2 = new UDOTableField();
            field2.SetName("ReasonGrpDesc");
            field2.SetDescription("ReasonGroupDescription");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(254);
            fieldList.Add(field2);
            return fieldList;
        }
    }
}
