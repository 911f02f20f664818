/*
 * Defines the orderless production document header as an SAP Business One document user object
 * with managed numbering series, an authorization entry and one child table. CreateUDOTable builds
 * the authorization list first, then the five header fields and three find columns. It turns on
 * log, find, archive, delete and close, and turns off cancel, default form and year transfer.
 * SetChildTables ties in the lines class, whose archive table name is this one's plus a trailing
 * 1.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OrderlessProductionDocument
{
    [TableInstall]
    public partial class OrderlessproductionDocumentTable : UDOManager
    {
        public OrderlessproductionDocumentTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The list gets a single entry, which reuses TableName as its identifier and grants
            // rights for ObjectCode wrapped in a one-element array.
            var authorization = new List<DocumentAuthorizationInfo>();
            // Authorization sits under the "DORBEFEN_MORSS" entry, within the same "CT_ProcessForce"
            // group as the template.
            authorization.Add(new DocumentAuthorizationInfo(TableName, "Orderless Production Document",
                "DORBEFEN_MORSS", BoUPTOptions.bou_FullReadNone, 4, new [] { ObjectCode }));

            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumnsCollection = CreateFindColumnsCollection();
            IUDOTable table = new UDOTable(fields, findColumnsCollection, TableName, TableDescription,
                BoUTBTableType.bott_Document, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // With ManageSeries on, the DocNum column, which is also a find column, is drawn from
            // numbering series.
            table.ManageSeries = BoYesNoEnum.tYES;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            table.ArchiveTableName = "DORBEFEN_APRD";
            // The authorization list built at the top reaches the table only here, inside a group
            // whose default option matches the entry's.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorization);
            return table;
        }

        protected override void SetChildTables()
        {
            // The child is named by the lines class's name as plain text, so the compiler does not
            // catch a rename of that class.
            ChildTablesClasses.AddRange(new string[] { "OrderlessproductionDocumentLinesTable" });
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            // Memo fields get no edit size, unlike the alpha fields below.
            remarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(remarks);

            IUDOField date = new UDOTableField();
            date.SetName("Date");
            date.SetDescription("Document Date");
            date.SetType(BoFieldTypes.db_Date);
            fields.Add(date);

            IUDOField postingDate = new UDOTableField();
            // Date and PostingDate are separate date fields, and only Date is offered as a find
            // column.
            postingDate.SetName("PostingDate");
            postingDate.SetDescription("Posting Date");
            postingDate.SetType(BoFieldTypes.db_Date);
            fields.Add(postingDate);

            IUDOField templateCode = new UDOTableField();
            templateCode.SetName("TemplateCode");
            templateCode.SetDescription("Template Code");
            templateCode.SetType(BoFieldTypes.db_Alpha);
            // TemplateCode holds up to 20 characters and is searchable as U_TemplateCode.
            templateCode.SetEditSize(20);
            fields.Add(templateCode);

            IUDOField shift = new UDOTableField();
            shift.SetName("Shift");
            shift.SetDescription("Shift");
            shift.SetType(BoFieldTypes.db_Alpha);
            shift.SetEditSize(20);
            fields.Add(shift);

            return fields;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> findColumnsCollection = new List<IUDOFindColumn>();

            UDOFindColumn date = new UDOFindColumn();
            date.SetColumnAlias("U_Date");
            date.SetColumnDescription("Date");
            findColumnsCollection.Add(date);

            UDOFindColumn docNum = new UDOFindColumn();
            // DocNum is the document's system number column, so it has no U_ prefix, unlike the
            // two user-field columns around it.
            docNum.SetColumnAlias("DocNum");
            docNum.SetColumnDescription("DocNum");
            findColumnsCollection.Add(docNum);

            var templateCode = new UDOFindColumn();
            templateCode.SetColumnAlias("U_TemplateCode");
            templateCode.SetColumnDescription("TemplateCode");
            findColumnsCollection.Add(templateCode);

            return findColumnsCollection;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // No indexes are defined for the header.
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
