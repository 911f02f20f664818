/*
 * Defines the routing header object along with the extras attached to it. These are an
 * authorization entry, a print layout chosen by database type, a report type, a unique key on the
 * routing code and find columns. CreateUDOTable builds all of these and returns one UDOTable.
 * SetChildTables names the five operation-related child table classes that belong under a routing.
 * Each After* override ends by calling its base implementation, and only AfterUpdateTable does
 * work of its own: it backfills the Active flag on MSSQL databases updated from version 1.643 or
 * earlier.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Routings
{
    [TableInstall]
    public partial class RoutingTable : UDOManager
    {
        public RoutingTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Authorizations and layouts are prepared first because the report type and the
        /// authorization object assigned near the end take them as arguments.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            #region Authorizations

            // One authorization entry covering this object code under the "DORBEFEN_RTGS" permission,
            // defaulting to full, read-only or none.
            var authorizationInfos = new List<DocumentAuthorizationInfo> { new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_RTGS", BoUPTOptions.bou_FullReadNone, 4, new string[] { ObjectCode }) };

            #endregion

            #region Layouts

            // An MSSQL database gets the PF-lay_Routing report file, and any other database type
            // gets the HANA file. Both are registered under the name "Routing (System)" in
            // English, with true as the third argument.
            var layoutInfos = new List<DocumentLayoutInfo>();
            if (ConnectionHolder.DbType == DatabaseType.dt_MSSQL)
                layoutInfos.Add(new DocumentLayoutInfo("Routing (System)", @"UI\Reports\PF-lay_Routing_EN_2.1.rpt", true, SAPbouiCOM.BoLanguages.ln_English));
            else
                layoutInfos.Add(new DocumentLayoutInfo("Routing (System)", @"UI\Reports\PF_RTG_HANA_EN_NEW.rpt", true, SAPbouiCOM.BoLanguages.ln_English));

            #endregion

            var UDOFields = CreateFieldsForHeaderTable();
            // The key collection is passed at construction, while the find columns are assigned on
            // the next line.
            var udoTable = new UDOTable(UDOFields, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            udoTable.UDOFindColumns = CreateFindColumnsList();
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // The report type links the layouts chosen above to this object code.
            udoTable.ReportType = new ReportTypeUDO("RoutingsReportType", "", ObjectCode, layoutInfos);
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ARTG";
            // Groups the routing authorization under a "CT_ProcessForce" entry named "Process
            // Force".
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfos);
            return udoTable;
        }

        protected override void SetChildTables()
        {
            // Child tables are given as strings, so if one of those classes is renamed the
            // compiler will not flag it, and the name has to be changed here too.
            ChildTablesClasses.AddRange(new string[] { "RoutingOperationsTable", "RoutingOperationsPropertiesTable", "RoutingOperationsResourcesTable", "RoutingOperationsResourcesPropertiesTable", "RoutingOperationRelationsTable" });
        }

        /// <summary>
        /// Apart from the built-in Code, these columns are user fields. They carry the U_ prefix
        /// here, while the field definitions below are declared without it.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            IUDOFindColumn UDOcolumn = new UDOFindColumn();
            UDOcolumn.SetColumnAlias("Code");
            UDOcolumn.SetColumnDescription("Code");
            columns.Add(UDOcolumn);

            IUDOFindColumn RtgCode = new UDOFindColumn();
            RtgCode.SetColumnAlias("U_RtgCode");
            RtgCode.SetColumnDescription("Routing Code");
            columns.Add(RtgCode);

            IUDOFindColumn RtgName = new UDOFindColumn();
            RtgName.SetColumnAlias("U_RtgName");
            RtgName.SetColumnDescription("Description");
            columns.Add(RtgName);

            IUDOFindColumn RtgActive = new UDOFindColumn();
            RtgActive.SetColumnAlias("U_Active");
            RtgActive.SetColumnDescription("Active");
            columns.Add(RtgActive);

            return columns;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var UDOFields = new List<IUDOField>();

            IUDOField RtgCode = new UDOTableField();
            RtgCode.SetName("RtgCode");
            RtgCode.SetDescription("Routing Code");
            RtgCode.SetType(BoFieldTypes.db_Alpha);
            RtgCode.SetEditSize(20);
            UDOFields.Add(RtgCode);

            IUDOField RtgName = new UDOTableField();
            RtgName.SetName("RtgName");
            RtgName.SetDescription("Routing Name");
            RtgName.SetType(BoFieldTypes.db_Alpha);
            RtgName.SetEditSize(100);
            UDOFields.Add(RtgName);

            IUDOField Active = new UDOTableField();
            Active.SetName("Active");
            Active.SetDescription("Active");
            Active.SetType(BoFieldTypes.db_Alpha);
            Active.SetEditSize(1);
            // New routings start active with "Y". Rows that were saved before this default existed
            // are backfilled in AfterUpdateTable.
            Active.DefaultValue = "Y";
            UDOFields.Add(Active);

            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(BoFieldTypes.db_Memo);
            UDOFields.Add(Remarks);

            IUDOField TechInstructions = new UDOTableField();
            TechInstructions.SetName("TechInstructions");
            TechInstructions.SetDescription("TechInstructions");
            TechInstructions.SetType(BoFieldTypes.db_Memo);
            UDOFields.Add(TechInstructions);

            return UDOFields;
        }

        /// <summary>
        /// Builds a single unique key named "Index" on RtgCode, so two routings with the same
        /// routing code cannot both be stored.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keysCollection = new List<IUDOTableKey>();
            var ordersOutKey = new UDOTableKey("Index", TableName, new string[] { "RtgCode" });
            ordersOutKey.Unique = BoYesNoEnum.tYES;
            keysCollection.Add(ordersOutKey);
            return keysCollection;
        }

        /// <summary>
        /// Only delegates to the base.
        /// </summary>
        public override void AfterInstall(double current_version, double Final_Version, object Obj)
        {
            base.AfterInstall(current_version, Final_Version, Obj);
        }

        public override void AfterUpdateTable(double current_version, double Final_Version, object Obj)
        {
            // The backfill runs only on MSSQL and only when updating from version 1.643 or lower;
            // for example, current_version 1.6 runs it and 1.7 skips it.
            if (ConnectionHolder.DbType == DatabaseType.dt_MSSQL)
            {
                if (current_version <= 1.643)
                {
                    try
                    {
                        // The recordset is created with the inherited Token, and the using block
                        // disposes it once the update has run.
                        using (var CTRecordset = QueryManager.CreateRecordset(Token))
                        {
                            // Only rows where U_Active is NULL are set to 'Y', so any existing
                            // value is kept and running the statement again changes nothing.
                            CTRecordset.DoQuery(ConnectionHolder.DbType == DatabaseType.dt_MSSQL ?
                          "UPDATE [@DORBEFEN_ORTG] SET U_Active = N'Y' WHERE U_Active IS NULL" :
                          "UPDATE \"@DORBEFEN_ORTG\" SET \"U_Active\" = n'Y' WHERE \"U_Active\" IS NULL");
                        }
                    }
                    catch (Exception e)
                    {
                        // The error is recorded and not rethrown, so a failed backfill does not
                        // stop the base AfterUpdateTable call below.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }
            }
            base.AfterUpdateTable(current_version, Final_Version, Obj);
        }

        /// <summary>
        /// Passes straight through to the base, as does AfterUpdateUDO below.
        /// </summary>
        public override void AfterUpdateTableKeys(double current_version, double Final_Version, object Obj)
        {
            base.AfterUpdateTableKeys(current_version, Final_Version, Obj);
        }

        public override void AfterUpdateUDO(double current_version, double Final_Version, object Obj)
        {
            base.AfterUpdateUDO(current_version, Final_Version, Obj);
        }
    }
}
