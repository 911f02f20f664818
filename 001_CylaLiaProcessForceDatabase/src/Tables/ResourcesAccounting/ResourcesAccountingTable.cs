/*
 * Defines the header of the resource accounting object as a master data UDO with no user fields
 * and no keys. Its records therefore carry only the built-in Code and Name columns, which are also
 * its two find columns. CreateUDOTable gathers fields, find columns and keys from the private
 * builders, sets the object flags and the archive table, and attaches a permission entry in the
 * Process Force authorization group. SetChildTables links the lines class
 * ResourcesAccountingAccountsTable, which holds every account column.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ResourcesAccounting
{
    /// <summary>
    /// Defines the resource accounting master record under the fixed name "DORBEFEN_ORAC"; the account
    /// columns live only in its lines table.
    /// </summary>
    [TableInstall]
    public class ResourcesAccountingTable : UDOManager
    {
        public ResourcesAccountingTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            IUDOTable udoTable;

            // The first and last arguments of this entry repeat the literal used for
            // RegisteredUDOName and RegisteredUDOCode, so they all have to change together.
            List<DocumentAuthorizationInfo> docAuthInfo = new List<DocumentAuthorizationInfo>();
            // Permission for this object is placed under the "DORBEFEN_SETUP" parent at position 3.
            docAuthInfo.Add(new DocumentAuthorizationInfo("DORBEFEN_ORAC", TableDescription,
                "DORBEFEN_SETUP", BoUPTOptions.bou_FullReadNone, 3, "DORBEFEN_ORAC"));
            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsCollection();
            udoTable = new UDOTable(fields, findColumns, "DORBEFEN_ORAC", TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            udoTable.RegisteredUDOName = "DORBEFEN_ORAC";
            udoTable.RegisteredUDOCode = "DORBEFEN_ORAC";
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ARAC";
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                docAuthInfo);

            return udoTable;
        }

        protected override void SetChildTables()
        {
            // The child is named by a string equal to its class name, so the compiler does not
            // catch a rename of that class.
            ChildTablesClasses.AddRange(new string[]
                {
                    "ResourcesAccountingAccountsTable"
                });
        }

        /// <summary>
        /// Returns an empty list, so the header table gets no user fields.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            return fields;
        }

        /// <summary>
        /// Code and Name have no U_ prefix because they are built-in columns of a master data
        /// table, not user fields.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code");
            findColumns.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("Name");
            findColumn.SetColumnDescription("Name");
            findColumns.Add(findColumn);

            return findColumns;
        }

        /// <summary>
        /// Returns an empty list, so no key is defined on this header; PropertiesTable, by
        /// contrast, adds a unique one.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
