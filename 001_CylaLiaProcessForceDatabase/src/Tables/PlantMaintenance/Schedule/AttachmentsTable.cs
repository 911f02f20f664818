/*
 * Defines an attachments lines table as a user-defined object. CreateUDOTable takes the three
 * columns from CreateFieldsForTable and the empty key list from CreateKeysCollection. It wraps
 * them in a master-data-lines UDOTable and then sets which object features are on. SetChildTables
 * adds nothing, so this table has no children of its own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    [TableInstall(2)]
    public partial class AttachmentsTable : UDOManager
    {
        #region .ctor

        public AttachmentsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        #endregion .ctor

        #region CreateUDOTable

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> lFields = CreateFieldsForTable();
            // bott_MasterDataLines makes these rows hang under a master data header rather than
            // stand alone, so this constructor takes no find columns.
            IUDOTable tTable = new UDOTable(lFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            tTable.RegisteredUDOName = TableName;
            tTable.RegisteredUDOCode = ObjectCode;
            // Only logging and row deletion are switched on. Find is off, which matches the
            // absence of find columns. Archive, cancel, close, the default form and year transfer
            // all stay off.
            tTable.CanLog = BoYesNoEnum.tYES;
            tTable.CanFind = BoYesNoEnum.tNO;
            tTable.CanArchive = BoYesNoEnum.tNO;
            tTable.CanCancel = BoYesNoEnum.tNO;
            tTable.CanDelete = BoYesNoEnum.tYES;
            tTable.CanClose = BoYesNoEnum.tNO;
            tTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            tTable.CanYearTransfer = BoYesNoEnum.tNO;
            tTable.ArchiveTableName = "DORBEFEN_APMS11";
            return tTable;
        }

        protected override void SetChildTables()
        {
        }

        #region Create Fields Collection

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> lstFields = new List<IUDOField>();

            var field = new UDOTableField();
            field.SetName("Path");
            field.SetDescription("Path");
            // As a memo column, Path gets no edit size and is not capped. The st_Link subtype
            // marks the stored text as a link rather than plain text.
            field.SetType(BoFieldTypes.db_Memo);
            field.SetSubType(BoFldSubTypes.st_Link);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("FileName");
            field.SetDescription("File Name");
            field.SetType(BoFieldTypes.db_Alpha);
            // FileName is capped at 254 characters, unlike the memo Path column above it.
            field.SetEditSize(254);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("AttDate");
            field.SetDescription("Attachment Date");
            field.SetType(BoFieldTypes.db_Date);
            lstFields.Add(field);

            return lstFields;
        }

        #endregion Create Fields Collection

        #endregion CreateUDOTable

        #region # Create Keys Collection

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // The list stays empty, so no user-defined unique key is registered and duplicate rows
            // are not rejected by a key.
            List<IUDOTableKey> lstKeys = new List<IUDOTableKey>();

            return lstKeys;
        }
        #endregion Create Keys Collection
    }
}
