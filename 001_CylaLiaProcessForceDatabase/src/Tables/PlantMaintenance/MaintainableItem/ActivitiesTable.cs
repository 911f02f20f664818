/*
 * Builds the definition of a master-data-lines user table, registered as a user-defined object,
 * that holds activity rows with seven text columns. The TableInstall attribute gives it install
 * order 2. The UDOManager base receives the connection, and this class supplies the table through
 * CreateUDOTable and declares no child tables. CreateUDOTable pulls the column list and an empty
 * key list from the two private helpers before setting the object's capability flags.
 */
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.ProcessForce.API.Resources.Goods;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintainableItem
{
    [TableInstall(tableInstallorder: 2)]
    public partial class ActivitiesTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager; the class keeps no state of its own.
        /// </summary>
        public ActivitiesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // Builds the table as bott_MasterDataLines from the fields and keys created by the
            // helpers. TableName is then reused as the registered object name, so the table and
            // the object share one name.
            IUDOTable table = new UDOTable(fields: fields, tableName: TableName, tableDescription: TableDescription, tableType: BoUTBTableType.bott_MasterDataLines, keys: CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Of the capability flags, only logging and deletion are enabled. Find, archive,
            // cancel, close, default form and year transfer are all switched off.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Sets the archive table name exactly as written, as a literal string.
            table.ArchiveTableName = "DORBEFEN_AMIT3";
            return table;
        }

        /// <summary>
        /// Left empty, so no child tables are attached to this object.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            // Each entry is a db_Alpha column, and EditSize caps how many characters it can store.
            // Details alone states SubType st_None explicitly.
            List<IUDOField> fields = new List<IUDOField>
            {
                #region ActivityId

                new UDOTableField()
                {
                    // The identifier is limited to 32 characters.
                    Name = "ActivityId", Description = "Activity ID", Type = BoFieldTypes.db_Alpha, EditSize = 32
                },

                #endregion

                #region CardCode

                new UDOTableField()
                {
                    Name = "CardCode",
                    Description = "Business Partner Code",
                    Type = BoFieldTypes.db_Alpha,
                    EditSize = 100,
                },

                #endregion

                #region ActionType

                new UDOTableField { Name = "ActionType", Description = "Action Type", 
                    Type = BoFieldTypes.db_Alpha, EditSize=50},

                #endregion
                
                #region ContactType

                new UDOTableField { Name = "ContactType", Description = "Contact Type", 
                    Type = BoFieldTypes.db_Alpha, EditSize=50},

                #endregion

                #region ContactSubject

                new UDOTableField { Name = "ContactSubject", Description = "Contact Subject", 
                    Type = BoFieldTypes.db_Alpha, EditSize=50},

                #endregion
                
                #region Priority

                new UDOTableField { Name = "Priority", Description = "Priority", 
                    Type = BoFieldTypes.db_Alpha, EditSize=50},

                #endregion

                #region Details

                new UDOTableField { Name="Details", Description="Details", 
                    Type=BoFieldTypes.db_Alpha, SubType=BoFldSubTypes.st_None, EditSize=100},

                #endregion

            };

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // An empty list, so the table gets no user-defined keys or unique indexes.
            List<IUDOTableKey> keys = new List<IUDOTableKey>
            {
            };

            return keys;
        }
    }
}
