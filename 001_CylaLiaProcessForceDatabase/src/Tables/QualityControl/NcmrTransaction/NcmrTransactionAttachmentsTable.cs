/*
 * Defines the attachment lines of an NCMR transaction as a document-lines UDO table, registered
 * under the same UdoCode as its header. NcmrTransactionTable lists this class by name among its
 * child tables. Each row holds one file reference: a link-type full path, the folder path, the
 * file name and the date the file was attached.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.NcmrTransaction
{
    [TableInstall]
    public partial class NcmrTransactionAttachmentsTable : UDOManager
    {
        public NcmrTransactionAttachmentsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This constructor takes no find columns and no keys, so nothing stops two rows from
            // naming the same file.
            IUDOTable udoTable = new UDOTable(GetChildFields(), TableName, "NCMR Transaction: Attachments", BoUTBTableType.bott_DocumentLines);
            udoTable.RegisteredUDOCode = UdoCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            // Only logging is set on this table; the other capability flags are set on the header
            // table in NcmrTransactionTable.
            udoTable.CanLog = BoYesNoEnum.tYES;
            return udoTable;
        }
        /// <summary>
        /// No nested tables, because line tables carry no children of their own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var result = new List<IUDOField>();

            IUDOField field1 = new UDOTableField();
            field1.SetName("FullPath");
            field1.SetDescription("Full Path");
            field1.SetType(BoFieldTypes.db_Memo);
            // The st_Link subtype makes the memo value show as a clickable link in the SAP client.
            field1.SetSubType(BoFldSubTypes.st_Link);
            result.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("Path");
            field2.SetDescription("Path");
            field2.SetType(BoFieldTypes.db_Alpha);
            // Path allows 250 characters and FileName allows 254; only FullPath, being a memo, has
            // no fixed length.
            field2.SetEditSize(250);
            result.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("FileName");
            field3.SetDescription("File Name");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(254);
            result.Add(field3);


            IUDOField field4 = new UDOTableField();
            field4.SetName("AttDate");
            field4.SetDescription("Attachment Date");
            field4.SetType(BoFieldTypes.db_Date);
            result.Add(field4);

            return result;
        }
    }
}
