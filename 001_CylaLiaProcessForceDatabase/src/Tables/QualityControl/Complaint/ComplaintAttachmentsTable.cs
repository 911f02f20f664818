/*
 * Describes the attachment lines of a complaint as a document-lines user table and hands that
 * description to the UDOManager base through CreateUDOTable, while SetChildTables adds nothing
 * because these lines have no children of their own. Its four fields hold a link-typed full path,
 * a folder path, a file name and an attachment date.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Complaint
{
    /// <summary>
    /// Attachment lines use the fixed name DORBEFEN_CPL4 for both table and object rather than
    /// TableName or UdoCode.
    /// </summary>
    [TableInstall]
    public class ComplaintAttachmentsTable : UDOManager
    {
        public ComplaintAttachmentsTable(IUIDIConnection connection) : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            // Unlike the reason and serial-number lines, these lines are both logged and
            // archivable. The archive table name and the description still come from the base.
            var table = new UDOTable(DefineChildFields(), "DORBEFEN_CPL4", TableDescription, BoUTBTableType.bott_DocumentLines)
            {
                RegisteredUDOName = "DORBEFEN_CPL4",
                RegisteredUDOCode = "DORBEFEN_CPL4",
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES
            };

            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds a new list of field definitions on each call. One variable is reused, but each
        /// field gets a fresh UDOTableField before its setters run, so earlier entries are not
        /// overwritten.
        /// </summary>
        List<IUDOField> DefineChildFields()
        {
            var fields = new List<IUDOField>();

            IUDOField udoField = new UDOTableField();

            udoField.SetName("FullPath");
            udoField.SetDescription("Full Path");
            udoField.SetType(BoFieldTypes.db_Memo);
            udoField.SetSubType(BoFldSubTypes.st_Link);
            fields.Add(udoField);

			udoField = new UDOTableField();

            udoField.SetName("Path");
            udoField.SetDescription("Path");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(250);
            fields.Add(udoField);

			udoField = new UDOTableField();

            udoField.SetName("FileName");
            udoField.SetDescription("File Name");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(254);
            fields.Add(udoField);

			udoField = new UDOTableField();

            udoField.SetName("AttDate");
            udoField.SetDescription("Attachment Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

            return fields;
        }
    }
}
