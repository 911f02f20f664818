/*
 * Defines a lines table of type bott_MasterDataLines for the SAP Business One DI API.
 * CreateUDOTable gets four attachment fields from CreateFieldsForTable and an empty key list from
 * CreateKeysCollection. It then sets the registration name, code and capability flags. No child
 * tables are registered, since SetChildTables adds nothing.
 */
using System.Collections.Generic;

using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Connection;


namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Task
{
    [TableInstall(2)]
    public partial class AttachmentsTable : UDOManager
    {

        public AttachmentsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // This constructor takes no find columns, which matches CanFind being tNO below. The
            // key list passed here is empty, so no user-defined index is created.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // The archive name is a literal string, whereas TemplateCheckpointTable takes its
            // archive name from the ArchiveTableName member.
            table.ArchiveTableName = "DORBEFEN_ATSK4";
            return table;
        }
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> result = new List<IUDOField>();

            // FullPath is a memo with the link subtype and gets no SetEditSize call. Path and
            // FileName below are alpha columns whose edit size caps the stored length.
            UDOTableField field_Path = new UDOTableField();
            field_Path.SetName("FullPath");
            field_Path.SetDescription("Full Path");
            field_Path.SetType(BoFieldTypes.db_Memo);
            field_Path.SetSubType(BoFldSubTypes.st_Link);

            result.Add(field_Path);

            UDOTableField field_subPath = new UDOTableField();
            field_subPath.SetName("Path");
            field_subPath.SetDescription("Path");
            field_subPath.SetType(BoFieldTypes.db_Alpha);
            field_subPath.SetEditSize(250);
            result.Add(field_subPath);

            UDOTableField field_FileName = new UDOTableField();
            field_FileName.SetName("FileName");
            field_FileName.SetDescription("File Name");
            field_FileName.SetType(BoFieldTypes.db_Alpha);
            // 254 is the largest size SAP Business One allows for an alphanumeric field.
            field_FileName.SetEditSize(254);
            result.Add(field_FileName);

            UDOTableField field_Date = new UDOTableField();
            field_Date.SetName("AttDate");
            field_Date.SetDescription("Attachment Date");
            field_Date.SetType(BoFieldTypes.db_Date);
            result.Add(field_Date);

            return result;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();

            return result;
        }
    }
}
