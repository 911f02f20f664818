/*
 * Builds the schema for a master-data lines table of attachment rows. CreateFields produces four
 * field definitions: a memo link for the full path, a 250-character path, a 254-character file
 * name and a date. CreateUDOTable wraps that list in a UDOTable registered under the class's
 * attachment name and default-code constants, with archiving switched on. SetChildTables adds
 * nothing, so the table stands alone.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetailsAttachmentsTable : UDOManager
    {
        public ItemDetailsAttachmentsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFields();
            // The same ROW_TABLE_ATTACHMENTS_NAME is also used as the registered UDO name below,
            // so the table name and UDO name stay equal.
            IUDOTable result = new UDOTable(fields, ROW_TABLE_ATTACHMENTS_NAME, ROW_TABLE_ATTACHMENTS_DESCRIPTION,
                                            BoUTBTableType.bott_MasterDataLines);
            result.RegisteredUDOName = ROW_TABLE_ATTACHMENTS_NAME;
            result.RegisteredUDOCode = ROW_TABLE_ATTACHMENT_DEFAULT_CODE;
            result.CanArchive = BoYesNoEnum.tYES;
            // The archive table name is a fixed literal rather than a class constant, so changing
            // it means editing this line.
            result.ArchiveTableName = "DORBEFEN_AIDT2";

            return result;
        }

        private List<IUDOField> CreateFields()
        {
            var result = new List<IUDOField>();

            IUDOField fullPath = new UDOTableField();
            fullPath.SetName("FullPath");
            fullPath.SetDescription("Full Path");
            fullPath.SetType(BoFieldTypes.db_Memo);
            // st_Link marks the memo as a link-type field in the DI API, not plain text.
            fullPath.SetSubType(BoFldSubTypes.st_Link);
            result.Add(fullPath);

            IUDOField filePath = new UDOTableField();
            filePath.SetName("AttPath");
            filePath.SetDescription("Path");
            filePath.SetType(BoFieldTypes.db_Alpha);
            filePath.SetEditSize(250);
            result.Add(filePath);

            IUDOField fileName = new UDOTableField();
            fileName.SetName("AttFileName");
            fileName.SetDescription("File Name");
            fileName.SetType(BoFieldTypes.db_Alpha);
            fileName.SetEditSize(254);
            result.Add(fileName);

            IUDOField attDate = new UDOTableField();
            attDate.SetName("AttDate");
            attDate.SetDescription("Attachment Date");
            attDate.SetType(BoFieldTypes.db_Date);
            result.Add(attDate);

            return result;
        }

        protected override void SetChildTables()
        {
        }
    }
}
