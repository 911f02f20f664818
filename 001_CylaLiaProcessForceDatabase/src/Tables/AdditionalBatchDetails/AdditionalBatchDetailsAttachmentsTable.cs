/*
 * Defines, through the SAP Business One DI API, a user table for attachment rows. CreateUDOTable
 * asks CreateFieldsForTable for the column list and wraps it in a UDOTable of type
 * bott_MasterDataLines, so rows of this table belong to a master-data header instead of standing
 * alone. The table name, description and registered code come from the ROW_TABLE_BOM_ATTACHMENTS_*
 * constants, while the archive table name is given as a literal. Each row stores the attached
 * file's link, path, name and date, plus business partner and certificate fields. [TableInstall]
 * marks the class for the table install step.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.AdditionalBatchDetails
{
    [TableInstall]
    internal partial class AdditionalBatchDetailsAttachmentsTable : UDOManager
    {
        public AdditionalBatchDetailsAttachmentsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Unlike the constructor above, this form passes no connection to UDOManager.
        /// </summary>
        public AdditionalBatchDetailsAttachmentsTable()
        {
        }

        /// <summary>
        /// The fields are built first because the UDOTable constructor takes them as its first
        /// argument. RegisteredUDOName reuses the table name, so the object and the table share one
        /// name.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> childFields = CreateFieldsForTable();

            IUDOTable table = new UDOTable(childFields, ROW_TABLE_BOM_ATTACHMENTS_NAME, ROW_TABLE_BOM_ATTACHMENTS_DESCRIPTION, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = ROW_TABLE_BOM_ATTACHMENTS_NAME,
                RegisteredUDOCode = ROW_TABLE_BOM_ATTACHMENTS_DEFAULT_CODE,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_AABT6"
            };

            return table;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> childFieldsList = new List<IUDOField>();

            // db_Memo has no EditSize, so a full path longer than the 250 characters allowed for
            // AttPath still fits; st_Link marks the value as a link.
            IUDOField fullPathField = new UDOTableField
            {
                Name = "FullPath",
                Description = "Full Path",
                Type = BoFieldTypes.db_Memo,
                SubType = BoFldSubTypes.st_Link
            };
            childFieldsList.Add(fullPathField);

            // For db_Alpha fields, EditSize is the maximum length in characters. A name of 255
            // characters would not fit the 254 allowed for AttFileName.
            IUDOField attachmentField = new UDOTableField
            {
                Name = "AttPath",
                Description = "Path",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            };
            childFieldsList.Add(attachmentField);

            IUDOField fileNameField = new UDOTableField
            {
                Name = "AttFileName",
                Description = "File Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 254
            };
            childFieldsList.Add(fileNameField);

            // Date fields take no EditSize.
            IUDOField attDateField = new UDOTableField
            {
                Name = "AttDate",
                Description = "Attachment Date",
                Type = BoFieldTypes.db_Date
            };
            childFieldsList.Add(attDateField);

            // The business partner fields are plain text columns; they carry no link to the
            // partner master data.
            var bpCodeField = new UDOTableField
            {
                Name = "BPCode",
                Description = "Business Partner Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 15
            };
            childFieldsList.Add(bpCodeField);

            var bpNameField = new UDOTableField
            {
                Name = "BPName",
                Description = "Business Partner Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            childFieldsList.Add(bpNameField);

            var certificateNo = new UDOTableField
            {
                Name = "CertificateNo",
                Description = "Certificate No.",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 32
            };
            childFieldsList.Add(certificateNo);


            var certificateDateStart = new UDOTableField
            {
                Name = "CertificateDate",
                Description = "Certificate Date",
                Type = BoFieldTypes.db_Date
            };
            childFieldsList.Add(certificateDateStart);

            return childFieldsList;
        }

        /// <summary>
        /// No child tables are attached, because a lines table carries none of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
