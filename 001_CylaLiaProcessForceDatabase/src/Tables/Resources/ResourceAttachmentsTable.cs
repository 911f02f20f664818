/*
 * Defines the schema of a master-data lines user table for attachment rows: a memo link to the
 * full path, the path and file name as text, and an attachment date. CreateUDOTable gets the four
 * field definitions from CreateFieldsForTable and wraps them in a UDOTable, then sets registration
 * and capability flags on it. The finished table is handed back as the return value.
 * SetChildTables adds nothing, so this table declares no children of its own.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    [TableInstall(2)]
    public partial class ResourceAttachmentsTable : UDOManager
    {
        public ResourceAttachmentsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            #region  Create Table

            List<IUDOField> fields = CreateFieldsForTable();

            // This constructor overload takes no find columns and no keys, so rows have no search
            // columns and no unique index. The lines type means each row belongs to a master-data
            // object rather than standing alone.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            // Find is turned off, which matches the absence of find columns.
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ARSC9";
            #endregion

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        #region  Create Table Fields

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldsInfo = new List<IUDOField>();

            IUDOField field1 = new UDOTableField();
            field1.SetName("FullPath");
            field1.SetDescription("Full Path");
            // A memo with the link subtype holds the full path without an alphanumeric edit size,
            // unlike Path (250) and FileName (254) below.
            field1.SetType(BoFieldTypes.db_Memo);
            field1.SetSubType(BoFldSubTypes.st_Link);
            fieldsInfo.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("Path");
            field2.SetDescription("Path");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(250);
            fieldsInfo.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("FileName");
            field3.SetDescription("File Name");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(254);
            fieldsInfo.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("AttDate");
            field4.SetDescription("Attachment Date");
            field4.SetType(BoFieldTypes.db_Date);
            fieldsInfo.Add(field4);

            return fieldsInfo;
        }

        #endregion Create Table Fields
    }
}
