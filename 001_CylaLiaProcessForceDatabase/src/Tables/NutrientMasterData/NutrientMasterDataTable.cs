/*
 * Defines the master-data user-defined object that holds nutrient records. CreateUDOTable builds a
 * UDOTable from the six header fields, four find columns and one unique index returned by the
 * private helpers, then sets its registration, archive name, behaviour flags and authorization
 * tree. The helpers are independent builders that share no state, so the order in which they are
 * called does not matter. TableName, UdoCode and ArchiveTableName come from outside this file.
 * SetChildTables adds nothing, so the object consists of its header table alone.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.NutrientMasterData
{
    [TableInstall]
    public partial class NutrientMasterDataTable : UDOManager
    {
        public NutrientMasterDataTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The UDOTable constructor takes fields, find columns, name, description, table type and
        /// keys in that order. The "Nutrient Master Data" literal is repeated in the authorization
        /// entry below, so changing one does not change the other.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable table = new UDOTable(
                GetHeaderFields(),
                GetFindColumns(),
                TableName,
                "Nutrient Master Data",
                BoUTBTableType.bott_MasterData,
                GetIndexes());

            List<DocumentAuthorizationInfo> l_DocsAuth = new List<DocumentAuthorizationInfo>();
            // Registered under DORBEFEN_INGRDS with UdoCode, while the other tables here use
            // ObjectCode and DORBEFEN_PSET.
            l_DocsAuth.Add(new DocumentAuthorizationInfo(TableName, "Nutrient Master Data", "DORBEFEN_INGRDS",
                BoUPTOptions.bou_FullReadNone, 4, new[] { UdoCode }));
            
            // Registration and the authorization entry both use UdoCode. If only one of them is
            // changed, the permission points at a different object code than the registered UDO.
            table.RegisteredUDOCode = UdoCode;
            table.RegisteredUDOName = TableName;
            table.ArchiveTableName = ArchiveTableName;
            
            // Archive, cancel, close, default form and year transfer are switched off, while
            // delete, find and change logging are on. CanFind is paired with the four columns
            // built in GetFindColumns.
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanYearTransfer = BoYesNoEnum.tNO;

            // The single document entry sits under the "CT_ProcessForce" authorization root, with
            // the same full/read-only/none option set.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, l_DocsAuth);
            return table;
        }

        /// <summary>
        /// Each field gets a name, description, type, subtype and edit size. For db_Alpha fields
        /// the edit size is the maximum length in characters: Desc holds up to 100 characters and
        /// the other alpha fields up to 20.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            var field = new UDOTableField();
            // This is a user field literally named Code. It appears in queries as U_Code, as the
            // find columns below show.
            field.SetName("Code");
            field.SetDescription("Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Desc");
            field.SetDescription("Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(100);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("UoM");
            field.SetDescription("Unit of Measure");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("CatCode");
            field.SetDescription("Category Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("AltCode");
            field.SetDescription("Alternative Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            // The memo field is given no subtype and no edit size.
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            return fields;
        }

        /// <summary>
        /// Each alias is the U_-prefixed name of a field from GetHeaderFields. AltCode and Remarks
        /// are defined but not offered as find columns.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> cols = new List<IUDOFindColumn>();

            var col = new UDOFindColumn();
            col.SetColumnAlias("U_Code");
            col.SetColumnDescription("Code");
            cols.Add(col);

            col = new UDOFindColumn();
            col.SetColumnAlias("U_Desc");
            col.SetColumnDescription("Description");
            cols.Add(col);
            
            col = new UDOFindColumn();
            col.SetColumnAlias("U_UoM");
            col.SetColumnDescription("Unit of Measure");
            cols.Add(col);
            
            col = new UDOFindColumn();
            col.SetColumnAlias("U_CatCode");
            col.SetColumnDescription("Category Code");
            cols.Add(col);
            

            return cols;
        }

        /// <summary>
        /// A single unique key, named "Index", covers the Code field, so two nutrient records with
        /// the same Code value cannot both be stored. The column is named without the U_ prefix,
        /// unlike the find aliases.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> list = new List<IUDOTableKey>();

            var index = new UDOTableKey("Index", TableName, new string[] { "Code" });
            index.Unique = BoYesNoEnum.tYES;
            list.Add(index);

            return list;
        }
        /// <summary>
        /// No child table classes are added.
        /// </summary>
        protected override void SetChildTables()
        {
            
        }
    }
}
