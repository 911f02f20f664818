    /*
     * Defines the quality-control defect master-data table and hands it to the UDOManager base as
     * one UDOTable. CreateUDOTable is the entry point. It passes the results of
     * DefineHeaderFields, DefineFindColumns and DefineKeys to the UDOTable constructor, then sets
     * the object's options and permission entry. The three helpers build fresh lists on every call
     * and share no state. Each defect holds a defect group code as plain text.
     */
    namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Defect
    {
        using System.Collections.Generic;
        using CylaLia.Core.DI.Setup.Attributes;
        using CylaLia.Core.DI.Setup.UDO.Model;
        using SAPbobsCOM;
        using CylaLia.Core.Connection;

        [TableInstall]
        public partial class DefectTable : UDOManager
        {
            public DefectTable(IUIDIConnection connection) : base(connection)
            {
            }

            /// <summary>
            /// Reads TableName, ObjectCode, TableDescription and ArchiveTableName on each call, so
            /// the table, its registered object and its permission entry all use one set of names.
            /// </summary>
            protected override IUDOTable CreateUDOTable()
            {
                List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
                // Placed under the same "DORBEFEN_QCSET" authorization node as inspector groups and
                // defect groups.
                documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, "Defects", "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

                // As a master-data table, its rows are keyed by the built-in Code column, which is
                // why Code leads the find columns.
                IUDOTable udoTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, DefineKeys());

                udoTable.RegisteredUDOName = TableName;
                // The permission entry above lists this same ObjectCode, so the two must stay
                // equal.
                udoTable.RegisteredUDOCode = ObjectCode;
                udoTable.ArchiveTableName = ArchiveTableName;

                // Rows can be logged, searched and deleted, but not archived, cancelled, closed or
                // carried through a year transfer, and no default form is requested.
                udoTable.CanLog = BoYesNoEnum.tYES;
                udoTable.CanFind = BoYesNoEnum.tYES;
                udoTable.CanArchive = BoYesNoEnum.tNO;
                udoTable.CanCancel = BoYesNoEnum.tNO;
                udoTable.CanDelete = BoYesNoEnum.tYES;
                udoTable.CanClose = BoYesNoEnum.tNO;
                udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
                udoTable.CanYearTransfer = BoYesNoEnum.tNO;
                // Hangs the defect entry under the top-level "CT_ProcessForce" node, with full,
                // read and none as the choices.
                udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfos);
                return udoTable;
            }

            /// <summary>
            /// Defects have no line tables, so nothing is attached.
            /// </summary>
            protected override void SetChildTables()
            {
            }

            private List<IUDOField> DefineHeaderFields()
            {
                List<IUDOField> fields = new List<IUDOField>();
                IUDOField fDefCode = new UDOTableField();
                fDefCode.SetName("DefCode");
                fDefCode.SetDescription("Defect Code");
                fDefCode.SetType(BoFieldTypes.db_Alpha);
                fDefCode.SetEditSize(20);
                fields.Add(fDefCode);

                IUDOField fDefName = new UDOTableField();
                fDefName.SetName("DefName");
                fDefName.SetDescription("Defect Name");
                fDefName.SetType(BoFieldTypes.db_Alpha);
                // Names get 100 characters while codes get 20.
                fDefName.SetEditSize(100);
                fields.Add(fDefName);

                IUDOField fDefRemarks = new UDOTableField();
                fDefRemarks.SetName("DefRemarks");
                fDefRemarks.SetDescription("Defect Remarks");
                // Memo fields hold free text and take no edit size.
                fDefRemarks.SetType(BoFieldTypes.db_Memo);
                fields.Add(fDefRemarks);

                IUDOField fGrpCode = new UDOTableField();
                fGrpCode.SetName("DefGrpCode");
                fGrpCode.SetDescription("Defect Group Code");
                fGrpCode.SetType(BoFieldTypes.db_Alpha);
                // Uses the same name and 20-character size as the defect group table's key field,
                // so any group code fits; no link to that table is declared here.
                fGrpCode.SetEditSize(20);
                fields.Add(fGrpCode);

                return fields;
            }

            private List<IUDOFindColumn> DefineFindColumns()
            {
                List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

                IUDOFindColumn fFindColumnCode = new UDOFindColumn();
                // Code is the built-in key column, so it has no U_ prefix; the other aliases add
                // U_ to the field names defined above.
                fFindColumnCode.SetColumnAlias("Code");
                fFindColumnCode.SetColumnDescription("Code");
                columns.Add(fFindColumnCode);

                IUDOFindColumn fDefCode = new UDOFindColumn();
                fDefCode.SetColumnAlias("U_DefCode");
                fDefCode.SetColumnDescription("Defect Code");
                columns.Add(fDefCode);

                IUDOFindColumn fDefName = new UDOFindColumn();
                fDefName.SetColumnAlias("U_DefName");
                fDefName.SetColumnDescription("Defect Name");
                columns.Add(fDefName);

                IUDOFindColumn fDefRemarks = new UDOFindColumn();
                fDefRemarks.SetColumnAlias("U_DefRemarks");
                fDefRemarks.SetColumnDescription("Defect Remarks");
                columns.Add(fDefRemarks);

                IUDOFindColumn fDefGrpCode = new UDOFindColumn();
                fDefGrpCode.SetColumnAlias("U_DefGrpCode");
                fDefGrpCode.SetColumnDescription("Defect Group Code");
                columns.Add(fDefGrpCode);

                return columns;
            }

            private List<IUDOTableKey> DefineKeys()
            {
                List<IUDOTableKey> keys = new List<IUDOTableKey>();

                // A unique index on DefCode makes the database refuse a second defect with the
                // same code, apart from the built-in Code key.
                UDOTableKey tableKey = new UDOTableKey("Index", TableName, new[] { "DefCode" });
                tableKey.Unique = BoYesNoEnum.tYES;
                keys.Add(tableKey);

                return keys;
            }
        }
    }
