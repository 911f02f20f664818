/*
 * Defines the attachment lines of a manufacturing order as a user-defined table for the SAP
 * Business One DI API. CreateUDOTable overrides UDOManager's hook: it takes four column
 * definitions from GetChildFields, wraps them in a UDOTable of document lines, registers it under
 * this partial class's TableName and ObjectCode, and turns archiving on. SetChildTables is empty,
 * so no tables are nested under this one.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall()]
    public partial class ManufacturingOrderAttachmentsTable : UDOManager
    {

        public ManufacturingOrderAttachmentsTable(IUIDIConnection connection) : base(connection) {   }

        /// <summary>
        /// Uses bott_DocumentLines, the SAP type for rows that belong to a header document, rather
        /// than a standalone master or document table.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {

            List<IUDOField> childFields = this.GetChildFields();
            IUDOTable manufacturingOrderOperationStagesNotesTable = new UDOTable(childFields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);

            manufacturingOrderOperationStagesNotesTable.RegisteredUDOName = TableName;
            manufacturingOrderOperationStagesNotesTable.RegisteredUDOCode = ObjectCode;

            // Archiving is switched on and the archive table is named by a fixed literal, so
            // changing that string changes which archive table this definition points to.
            manufacturingOrderOperationStagesNotesTable.CanArchive = BoYesNoEnum.tYES;
            manufacturingOrderOperationStagesNotesTable.ArchiveTableName = "DORBEFEN_AMOR19";

            return manufacturingOrderOperationStagesNotesTable;
        }

        /// <summary>
        /// Left empty because these lines have no child tables of their own.
        /// </summary>
        protected override void SetChildTables(){}

        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // FullPath is a memo, so it takes no edit size, unlike the alpha columns below; the
            // link subtype makes the client show the value as a link.
            IUDOField field = new UDOTableField();
            field.SetName("FullPath");
            field.SetDescription("Full Path");
            field.SetType(BoFieldTypes.db_Memo);
            field.SetSubType(BoFldSubTypes.st_Link);
            fields.Add(field);

            // Path and file name are separate alpha columns; 250 and 254 are the most characters
            // each accepts, and 254 is the SAP upper limit for an alpha field.
            field = new UDOTableField();
            field.SetName("AttPath");
            field.SetDescription("Path");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("AttFileName");
            field.SetDescription("File Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            fields.Add(field);

            // Date column with no edit size; the DI API fixes the size of date fields.
            field = new UDOTableField();
            field.SetName("AttDate");
            field.SetDescription("Attachment Date");
            field.SetType(BoFieldTypes.db_Date);
            fields.Add(field);

            return fields;
        }

    


        

    }
}
