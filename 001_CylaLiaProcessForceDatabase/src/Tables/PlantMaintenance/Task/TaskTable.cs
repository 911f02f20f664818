/*
 * Defines the task master data object and links it to its line tables. CreateUDOTable packs the
 * header columns, the find columns and an empty key list into a bott_MasterData UDOTable. It then
 * turns on logging, find and delete and attaches an authorization entry. SetChildTables lists the
 * line table classes by name as children of this header. GetFindColumns refers to header columns
 * by their U_-prefixed aliases, so that list and GetHeaderColumns must be kept in step.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Task
{
    [TableInstall()]
    public partial class TaskTable : UDOManager
    {
        #region .ctor

        public TaskTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        #endregion .ctor

        protected override IUDOTable CreateUDOTable()
        {
            // Grants access to this object under the DORBEFEN_PMSET group; FullReadNone lets an
            // administrator assign full, read-only or no access.
            var grantedFor = new List<DocumentAuthorizationInfo>();
            grantedFor.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            // Unlike the lines tables, this overload takes a find-column list, which is what lets
            // CanFind be set to tYES below.
            IUDOTable tTable = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys());
            tTable.RegisteredUDOCode = ObjectCode;
            tTable.RegisteredUDOName = TableName;
            tTable.ArchiveTableName = ArchiveTableName;
            tTable.CanLog = BoYesNoEnum.tYES;
            tTable.CanFind = BoYesNoEnum.tYES;
            tTable.CanArchive = BoYesNoEnum.tNO;
            tTable.CanCancel = BoYesNoEnum.tNO;
            tTable.CanDelete = BoYesNoEnum.tYES;
            tTable.CanClose = BoYesNoEnum.tNO;
            tTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            tTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The outer CT_ProcessForce entry uses the same FullReadNone option and holds the
            // grantedFor list, so this object's permission sits beneath that top-level entry.
            tTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, grantedFor);

            return tTable;
        }

        protected override void SetChildTables()
        {
            // The children are named by plain strings, so the compiler will not catch a renamed
            // class and each name here must be kept in line by hand. The array order is the order
            // they are added.
            ChildTablesClasses.AddRange(new[] { "ChecklistTable", "ActivitiesTable", "AttachmentsTable" });
        }

        #region Create Header Columns Collection

        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> lstFields = new List<IUDOField>();

            var field = new UDOTableField();
            field.SetName("Description");
            field.SetDescription("Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Class");
            field.SetDescription("Class");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Trade");
            field.SetDescription("Trade");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("EstimatedDuration");
            field.SetDescription("Estimated Duration");
            // db_Numeric is an integer column, so EstimatedDuration and PeopleRequired cannot hold
            // fractions.
            field.SetType(BoFieldTypes.db_Numeric);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("PeopleRequired");
            field.SetDescription("People Required");
            field.SetType(BoFieldTypes.db_Numeric);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("OutOfService");
            field.SetDescription("Out of Service");
            field.SetType(BoFieldTypes.db_Alpha);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.SetEditSize(1);
            field.DefaultValue = "N";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Language");
            field.SetDescription("Language");
            field.SetType(BoFieldTypes.db_Alpha);
            // Language is capped at 3 characters and has no valid-values list, so the column does
            // not check which code is stored.
            field.SetEditSize(3);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("PrintWithDocument");
            field.SetDescription("Print with Document");
            field.SetType(BoFieldTypes.db_Alpha);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.SetEditSize(1);
            field.DefaultValue = "N";
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Instructions");
            field.SetDescription("Instructions");
            field.SetType(BoFieldTypes.db_Memo);
            // st_None keeps Instructions and Remarks as plain memo text, unlike the st_Link Path
            // column in the attachments lines.
            field.SetSubType(BoFldSubTypes.st_None);
            lstFields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            field.SetSubType(BoFldSubTypes.st_None);
            lstFields.Add(field);

            return lstFields;
        }

        #endregion Create Header Columns Collection

        #region Create Find Columns Collection

        private List<IUDOFindColumn> GetFindColumns()
        {
            //Imporant: set find columns in right order
            List<IUDOFindColumn> lstFindColumns = new List<IUDOFindColumn>();

            var fColumn = new UDOFindColumn();
            // Code is the built-in key column of a master data table, so it has no U_ prefix.
            // Every other alias is U_ plus the name given in GetHeaderColumns; for example,
            // Description becomes U_Description.
            fColumn.SetColumnAlias("Code");
            fColumn.SetColumnDescription("Task Code");
            lstFindColumns.Add(fColumn);

            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_Description");
            fColumn.SetColumnDescription("Description");
            lstFindColumns.Add(fColumn);

            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_Class");
            fColumn.SetColumnDescription("Class");
            lstFindColumns.Add(fColumn);

            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_Trade");
            fColumn.SetColumnDescription("Trade");
            lstFindColumns.Add(fColumn);

            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_EstimatedDuration");
            fColumn.SetColumnDescription("Estimated Duration");
            lstFindColumns.Add(fColumn);

            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_PeopleRequired");
            fColumn.SetColumnDescription("People Required");
            lstFindColumns.Add(fColumn);

            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_OutOfService");
            fColumn.SetColumnDescription("Out of Service");
            lstFindColumns.Add(fColumn);

            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_Language");
            fColumn.SetColumnDescription("Language");
            lstFindColumns.Add(fColumn);

            // This is the last find column. The two memo columns, Instructions and Remarks, are
            // left out of the find list.
            fColumn = new UDOFindColumn();
            fColumn.SetColumnAlias("U_PrintWithDocument");
            fColumn.SetColumnDescription("Print with Document");
            lstFindColumns.Add(fColumn);

            return lstFindColumns;
        }

        #endregion Create Find Columns Collection

        #region Create Header Keys Collection

        private List<IUDOTableKey> GetHeaderKeys()
        {
            // No user-defined keys are added, so tasks are told apart only by the built-in Code.
            List<IUDOTableKey> lstKeys = new List<IUDOTableKey>();

            return lstKeys;
        }

        #endregion Create Header Keys Collection
    }
}
