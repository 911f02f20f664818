/*
 * Defines the item revisions master-data object. CreateUDOTable builds the permission entry, then
 * a bott_MasterData UDOTable from the six header columns, six matching find columns and an empty
 * key list. It returns the table with its flags and authorization tree set. SetChildTables adds
 * nothing, so revisions have no lines. Each revision stores its own revision code, description,
 * status, validity window and the item code it belongs to.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails.RevisionsHelper
{
    [TableInstall]
    public partial class ItemRevisionsTable : UDOManager
    {
        public ItemRevisionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Permission entry placed under the DORBEFEN_PMSET node at position 2. It is bound to
            // this ObjectCode, so the right applies only to this object.
            List<DocumentAuthorizationInfo> docAuthInfo = new List<DocumentAuthorizationInfo>();
            docAuthInfo.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET",
                BoUPTOptions.bou_FullReadNone, 2, new[] { this.ObjectCode }));

            // GetHeaderKeys returns an empty list, so no unique index exists. Two revisions with
            // the same U_Code, even for the same ItemCode, are accepted, and only the system Code
            // column keeps them apart.
            IUDOTable udoTable = new UDOTable(this.GetHeaderColumns(), this.GetFindColumns(), TableName,
                TableDescription, BoUTBTableType.bott_MasterData, this.GetHeaderKeys());
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;
            // Unlike ItemClassificationTable, change logging is off and Close is allowed. Find and
            // Delete are on, while archive, cancel, year-end transfer and a generated default form
            // stay off.
            udoTable.CanLog = BoYesNoEnum.tNO;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // This is the same CT_ProcessForce node that ItemClassificationTable uses, and
            // docAuthInfo places the revision right beneath it.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                BoUPTOptions.bou_FullReadNone, docAuthInfo);

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns six header columns. The field named Code becomes U_Code, a user column separate
        /// from the system Code key; it holds the revision code and is what the first find column
        /// searches.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> headerFields = new List<IUDOField>();

            IUDOField item1 = new UDOTableField();
            item1.SetName("Code");
            item1.SetDescription("Code");
            item1.SetEditSize(20);
            item1.SetType(BoFieldTypes.db_Alpha);
            headerFields.Add(item1);

            IUDOField item2 = new UDOTableField();
            item2.SetName("Description");
            item2.SetDescription("Description");
            item2.SetEditSize(200);
            item2.SetType(BoFieldTypes.db_Alpha);
            headerFields.Add(item2);

            IUDOField item3 = new UDOTableField();
            item3.SetName("Status");
            item3.SetDescription("Status");
            item3.SetEditSize(20);
            item3.SetType(BoFieldTypes.db_Alpha);
            headerFields.Add(item3);

            IUDOField item4 = new UDOTableField();
            item4.SetName("ValidFrom");
            item4.SetDescription("Valid From");
            item4.SetType(BoFieldTypes.db_Date);
            headerFields.Add(item4);

            IUDOField item5 = new UDOTableField();
            item5.SetName("ValidTo");
            item5.SetDescription("Valid To");
            item5.SetType(BoFieldTypes.db_Date);
            headerFields.Add(item5);
            
            // ItemCode, 50 characters wide, ties each revision to an item. Several revisions may
            // share one ItemCode, since no key constrains it.
            IUDOField item6 = new UDOTableField();
            item6.SetName("ItemCode");
            item6.SetDescription("Item Code");
            item6.SetEditSize(50);
            item6.SetType(BoFieldTypes.db_Alpha);
            headerFields.Add(item6);
            return headerFields;
        }

        /// <summary>
        /// Adds one find column per header field, in the same order, each using that field's U_
        /// alias.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            UDOFindColumn column1 = new UDOFindColumn();
            column1.SetColumnAlias("U_Code");
            column1.SetColumnDescription("Revision Code");
            findColumns.Add(column1);

            UDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("U_Description");
            column2.SetColumnDescription("Revision Description");
            findColumns.Add(column2);

            UDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_Status");
            column3.SetColumnDescription("Status");
            findColumns.Add(column3);
            
            UDOFindColumn column4 = new UDOFindColumn();
            column4.SetColumnAlias("U_ValidFrom");
            column4.SetColumnDescription("Valid From");
            findColumns.Add(column4);
            
            UDOFindColumn column5 = new UDOFindColumn();
            column5.SetColumnAlias("U_ValidTo");
            column5.SetColumnDescription("Valid To");
            findColumns.Add(column5);
            
            UDOFindColumn column6 = new UDOFindColumn();
            column6.SetColumnAlias("U_ItemCode");
            column6.SetColumnDescription("Item Code");
            findColumns.Add(column6);

            return findColumns;
        }

        /// <summary>
        /// Returns a new empty list on each call, which gives the object no user-defined keys.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            return new List<IUDOTableKey>();
        }
    }
}
