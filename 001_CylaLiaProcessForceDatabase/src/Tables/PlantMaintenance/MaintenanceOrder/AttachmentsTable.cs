/*
 * Defines a user-defined lines table that stores file attachments as rows of a document-type
 * object. CreateFieldsForTable builds four fields: a memo with a link subtype, two alphanumeric
 * path and name fields, and a date. CreateUDOTable wraps them in a document-lines UDOTable under
 * the name and object code the base provides. The table has no keys and no child tables.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class AttachmentsTable : UDOManager
    {
        public AttachmentsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Uses the same flag set as the other lines tables: logging and deletion are on, and find,
        /// archive, cancel, close, default form and year transfer are off.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_DocumentLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanFind = SAPbobsCOM.BoYesNoEnum.tNO,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCancel = SAPbobsCOM.BoYesNoEnum.tNO,
                CanDelete = SAPbobsCOM.BoYesNoEnum.tYES,
                CanClose = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO,
                CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AMTR5"
            };

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// FullPath is kept apart from Path and FileName, so a row can hold both the link and its
        /// split parts.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // FullPath (link type)
            var field_FullPath = new UDOTableField();
            field_FullPath.SetName("FullPath");
            field_FullPath.SetDescription("Full Path");
            // A memo field with the link subtype gets no edit size, unlike the alphanumeric fields
            // below.
            field_FullPath.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            field_FullPath.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Link);
            fields.Add(field_FullPath);

            // Path
            var field_Path = new UDOTableField();
            field_Path.SetName("Path");
            field_Path.SetDescription("Path");
            field_Path.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_Path.SetEditSize(250);
            fields.Add(field_Path);

            // FileName
            var field_FileName = new UDOTableField();
            field_FileName.SetName("FileName");
            field_FileName.SetDescription("File Name");
            field_FileName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // 254 is the largest length SAP Business One allows for an alphanumeric field.
            field_FileName.SetEditSize(254);
            fields.Add(field_FileName);

            // AttDate
            var field_AttDate = new UDOTableField();
            field_AttDate.SetName("AttDate");
            field_AttDate.SetDescription("Attachment Date");
            // The date field takes no edit size.
            field_AttDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            fields.Add(field_AttDate);

            return fields;
        }

        /// <summary>
        /// The key list is empty, so the same file can appear on more than one line.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
