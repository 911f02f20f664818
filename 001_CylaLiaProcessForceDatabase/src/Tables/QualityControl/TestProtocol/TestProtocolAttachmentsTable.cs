/*
 * Defines the columns of a master-data-lines user table that holds attachment rows: a memo field
 * for the full path with the link subtype, a 250-character path, a 254-character file name and an
 * attachment date. CreateUDOTable takes the list built by DefineChildFields and wraps it in a
 * UDOTable registered under the class's TableName and ObjectCode, with logging and archiving
 * switched on. SetChildTables adds nothing, so these rows have no nested tables of their own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    [TableInstall]
    public partial class TestProtocolAttachmentsTable : UDOManager
    {

        public TestProtocolAttachmentsTable(IUIDIConnection connection) : base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // bott_MasterDataLines makes this a lines table whose rows belong to a parent
            // master-data record; RegisteredUDOName reuses TableName, so the two always carry the
            // same value.
            return new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
            };
        }
        protected override void SetChildTables()
        {
        }
        private List<IUDOField> DefineChildFields()
        {
            var childFields = new List<IUDOField>();
            var fullPathField = new UDOTableField();
            fullPathField.SetName("FullPath");
            fullPathField.SetDescription("Full Path");
            // A memo field takes no edit size, and the st_Link subtype shows the stored text as a
            // link.
            fullPathField.SetType(BoFieldTypes.db_Memo);

            fullPathField.SetSubType(BoFldSubTypes.st_Link);


            childFields.Add(fullPathField);

            var pathField = new UDOTableField();
            pathField.SetName("Path");
            pathField.SetDescription("Path");
            pathField.SetType(BoFieldTypes.db_Alpha);
            // Path is capped at 250 characters while FileName below allows 254, so the folder and
            // the file name are stored in separate fields.
            pathField.SetEditSize(250);
            childFields.Add(pathField);
            var fileNameField = new UDOTableField();
            fileNameField.SetName("FileName");
            fileNameField.SetDescription("File Name");
            fileNameField.SetType(BoFieldTypes.db_Alpha);
            fileNameField.SetEditSize(254);


            childFields.Add(fileNameField);

            var attDateField = new UDOTableField();
            attDateField.SetName("AttDate");
            attDateField.SetDescription("Attachment Date");
            attDateField.SetType(BoFieldTypes.db_Date);


            childFields.Add(attDateField);

            return childFields;
        }
    }
}
