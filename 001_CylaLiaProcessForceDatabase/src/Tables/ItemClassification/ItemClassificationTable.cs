/*
 * Defines the Item Classification master-data user-defined object. CreateUDOTable builds a
 * permission entry, then passes the output of three private builders to one UDOTable constructor:
 * DefineHeaderFields, DefineFindColumns and DefineKeys. It then sets the object's flags and
 * authorization tree and returns it to the UDOManager base. SetChildTables adds nothing, so
 * classifications have no line tables. Each record holds a code, a name, a group code, memo
 * remarks and seven one-character flag fields, one per document kind, and ClsCode is kept unique
 * by the single key.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemClassification
{
    [TableInstall]
    public partial class ItemClassificationTable : UDOManager
    {
        public ItemClassificationTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Each call creates new field, find-column, key and permission lists, so repeated calls
        /// return independent objects. The docAuthInfo list must exist before the AuthorizationUDO
        /// that wraps it.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> docAuthInfo = new List<DocumentAuthorizationInfo>();
            // Permission entry placed under the DORBEFEN_IDSET node at position 4. The description is
            // given literally instead of using TableDescription.
            docAuthInfo.Add(new DocumentAuthorizationInfo(TableName,
                "Item Classifications", "DORBEFEN_IDSET", BoUPTOptions.bou_FullReadNone, 4, new[] { this.ObjectCode }));

            // The table type is bott_MasterData, so every record is identified by the standard
            // Code column, which the find list also exposes next to the user fields.
            IUDOTable udoTable = new UDOTable(this.DefineHeaderFields(), this.DefineFindColumns(), TableName,
                TableDescription, BoUTBTableType.bott_MasterData, this.DefineKeys());
            // The permission entry above reads the same ObjectCode property as RegisteredUDOCode,
            // so the right and the object stay bound to each other.
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.ArchiveTableName = ArchiveTableName;
            // Change logging, Find mode and deletion are on. Archive, cancel, close, year-end
            // transfer and a generated default form are off.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // CT_ProcessForce is the top authorization node. bou_FullReadNone offers the full,
            // read-only and none levels, and docAuthInfo nests the classification right beneath
            // the node.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                BoUPTOptions.bou_FullReadNone, docAuthInfo);

            return udoTable;
        }

        /// <summary>
        /// Returns the eleven header columns in order. Names omit the U_ prefix that the platform
        /// adds to user fields, which is why DefineFindColumns uses U_ aliases.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> headerFields = new List<IUDOField>();

            // ClsCode is 20 characters wide and is the column that the unique key in DefineKeys
            // indexes.
            IUDOField item1 = new UDOTableField();
            item1.SetName("ClsCode");
            item1.SetDescription("Classification Code");
            item1.SetType(BoFieldTypes.db_Alpha);
            item1.SetEditSize(20);
            headerFields.Add(item1);

            IUDOField item2 = new UDOTableField();
            item2.SetName("ClsName");
            item2.SetDescription("Classification Name");
            item2.SetType(BoFieldTypes.db_Alpha);
            item2.SetEditSize(100);
            headerFields.Add(item2);

            IUDOField item3 = new UDOTableField();
            item3.SetName("GrpCode");
            item3.SetDescription("Group Code");
            item3.SetType(BoFieldTypes.db_Alpha);
            item3.SetEditSize(20);
            headerFields.Add(item3);

            // A memo column takes no edit size, so none is set for Remarks.
            IUDOField item4 = new UDOTableField();
            item4.SetName("Remarks");
            item4.SetDescription("Remarks");
            item4.SetType(BoFieldTypes.db_Memo);
            headerFields.Add(item4);

            // The seven flags from here to Other are one-character alpha columns, one per document
            // kind such as production orders or pick lists. This code sets no valid values or
            // defaults for them.
            IUDOField item5 = new UDOTableField();
            item5.SetName("ProdOrders");
            item5.SetDescription("Production Orders");
            item5.SetType(BoFieldTypes.db_Alpha);
            item5.SetEditSize(1);
            headerFields.Add(item5);

            IUDOField item6 = new UDOTableField();
            item6.SetName("ShipDoc");
            item6.SetDescription("Shipment Documentation");
            item6.SetType(BoFieldTypes.db_Alpha);
            item6.SetEditSize(1);
            headerFields.Add(item6);

            IUDOField item7 = new UDOTableField();
            item7.SetName("PickLists");
            item7.SetDescription("Pick Lists");
            item7.SetType(BoFieldTypes.db_Alpha);
            item7.SetEditSize(1);
            headerFields.Add(item7);

            IUDOField item8 = new UDOTableField();
            item8.SetName("MSDS");
            item8.SetDescription("MSDS");
            item8.SetType(BoFieldTypes.db_Alpha);
            item8.SetEditSize(1);
            headerFields.Add(item8);

            IUDOField item9 = new UDOTableField();
            item9.SetName("PurOrders");
            item9.SetDescription("Purchase Orders");
            item9.SetType(BoFieldTypes.db_Alpha);
            item9.SetEditSize(1);
            headerFields.Add(item9);

            IUDOField item10 = new UDOTableField();
            item10.SetName("Returns");
            item10.SetDescription("Returns");
            item10.SetType(BoFieldTypes.db_Alpha);
            item10.SetEditSize(1);
            headerFields.Add(item10);

            IUDOField item11 = new UDOTableField();
            item11.SetName("Other");
            item11.SetDescription("Other");
            item11.SetType(BoFieldTypes.db_Alpha);
            item11.SetEditSize(1);
            headerFields.Add(item11);

            return headerFields;
        }

        /// <summary>
        /// Lists the Find-dialog columns in this order. Every alias carries the U_ prefix of a user
        /// field except Code, which is the table's own key column.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            var cols = new List<IUDOFindColumn>();

            IUDOFindColumn col = new UDOFindColumn();
            col.SetColumnAlias("U_ClsCode");
            col.SetColumnDescription("Code");
            cols.Add(col);

            IUDOFindColumn col1 = new UDOFindColumn();
            col1.SetColumnAlias("U_ClsName");
            col1.SetColumnDescription("Code");
            cols.Add(col1);

            IUDOFindColumn col2 = new UDOFindColumn();
            col2.SetColumnAlias("Code");
            col2.SetColumnDescription("Code");
            cols.Add(col2);

            IUDOFindColumn col3 = new UDOFindColumn();
            col3.SetColumnAlias("U_GrpCode");
            col3.SetColumnDescription("Group Code");
            cols.Add(col3);

            IUDOFindColumn col4 = new UDOFindColumn();
            col4.SetColumnAlias("U_Remarks");
            col4.SetColumnDescription("Group Description");
            cols.Add(col4);

            IUDOFindColumn col5 = new UDOFindColumn();
            col5.SetColumnAlias("U_PickLists");
            col5.SetColumnDescription("Opis Pola");
            cols.Add(col5);

            IUDOFindColumn col6 = new UDOFindColumn();
            col6.SetColumnAlias("U_MSDS");
            col6.SetColumnDescription("MSDS");
            cols.Add(col6);

            IUDOFindColumn col7 = new UDOFindColumn();
            col7.SetColumnAlias("U_PurOrders");
            col7.SetColumnDescription("Purchase Orders");
            cols.Add(col7);

            IUDOFindColumn col8 = new UDOFindColumn();
            col8.SetColumnAlias("U_Returns");
            col8.SetColumnDescription("Returns");
            cols.Add(col8);

            IUDOFindColumn col9 = new UDOFindColumn();
            col9.SetColumnAlias("U_ShipDoc");
            col9.SetColumnDescription("Ship Documents");
            cols.Add(col9);

            IUDOFindColumn col10 = new UDOFindColumn();
            col10.SetColumnAlias("U_Other");
            col10.SetColumnDescription("Other");
            cols.Add(col10);

            return cols;
        }

        /// <summary>
        /// A single key named Index covers ClsCode with Unique set. For example, once one record
        /// has ClsCode A1, adding a second record with ClsCode A1 is refused.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            var keys = new List<IUDOTableKey>();

            UDOTableKey key = new UDOTableKey("Index", TableName, new[] { "ClsCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);

            return keys;
        }
    }
}
