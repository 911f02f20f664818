/*
 * Describes a registered user-defined object over table DORBEFEN_OBSE with four user fields: a
 * user code, an object type, a series ID and a branch ID. CreateUDOTable combines the field list
 * with an empty find-column list into an auto-increment table with no keys and no authorizations,
 * then sets its capabilities and archive table.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables;

using SAPbobsCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.BranchSeriesConfig
{
    [TableInstall]
    public class BatchSeriesConfig : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to UDOManager.
        /// </summary>
        public BatchSeriesConfig(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// No child tables are attached to this object.
        /// </summary>
        protected override void SetChildTables() { }

        protected override IUDOTable CreateUDOTable()
        {
            var UDOTableFieldList = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> udoTableFindColumns = CreateFindColumnsCollection();

            // bott_NoObjectAutoIncrement is a table type without its own object type whose codes
            // are numbered automatically. Unlike the other tables here, no key list is passed, so
            // no unique index is declared; TableDescription supplies the description.
            IUDOTable message = (IUDOTable)new UDOTable(UDOTableFieldList, udoTableFindColumns, "DORBEFEN_OBSE", TableDescription, BoUTBTableType.bott_NoObjectAutoIncrement);
            message.RegisteredUDOName = "DORBEFEN_OBSE";
            message.RegisteredUDOCode = "DORBEFEN_OBSE";
            // Unlike BPLeadTimeTable, closing is allowed here, and no Authorizations are assigned.
            message.CanLog = BoYesNoEnum.tYES;
            message.CanFind = BoYesNoEnum.tYES;
            message.CanArchive = BoYesNoEnum.tYES;
            message.CanCancel = BoYesNoEnum.tNO;
            message.CanDelete = BoYesNoEnum.tYES;
            message.CanClose = BoYesNoEnum.tYES;
            message.CanCreateDefaultForm = BoYesNoEnum.tNO;
            message.CanYearTransfer = BoYesNoEnum.tNO;
            // The archive table name "DORBEFEN_ATQY" is written as a literal rather than taken from a
            // shared constant.
            message.ArchiveTableName = "DORBEFEN_ATQY";
            return message;
        }

        /// <summary>
        /// SeriesID and BplID are plain numerics; nothing in this definition ties them to existing
        /// series or branches, so their values are not checked against those records here.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var UDOTableFieldList = new List<IUDOField>();
            UDOTableField field = new UDOTableField();
            field = new UDOTableField();
            field.SetName("User");
            field.SetDescription("User Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(11);
            UDOTableFieldList.Add(field);
            field = new UDOTableField();
            field.SetName("Object");
            field.SetDescription("Object Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            UDOTableFieldList.Add(field);
            field = new UDOTableField();
            field.SetName("SeriesID");
            field.SetDescription("SeriesID");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            UDOTableFieldList.Add(field);
            field = new UDOTableField();
            field.SetName("BplID");
            field.SetDescription("BranchID");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(5);
            UDOTableFieldList.Add(field);
            return UDOTableFieldList;
        }

        /// <summary>
        /// Returns an empty list, so the object registers no search columns.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            return new List<IUDOFindColumn>();
        }
    }
}
