/*
 * Defines the master-data user-defined object for maintenance qualifications. Each row holds a
 * description, a class and two Y/N flags, one for whether the qualification is active and one for
 * whether it keeps a training record. CreateUDOTable combines the header fields, four find columns
 * and an empty key list into a single definition. It then sets the allowed operations and adds one
 * authorization entry under a Process Force group. The class registers no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Qualification
{
    [TableInstall]
    public partial class QualificationTable : UDOManager
    {
        public QualificationTable(IUIDIConnection connection) : base(connection)
        { }

        #region Methods

        /// <summary>
        /// Builds the object definition; rows of this master-data object are addressed by Code,
        /// which is also the first find column.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> authorizations = new List<DocumentAuthorizationInfo>();
            // The entry sits under the "DORBEFEN_PMSET" parent node with full, read-only or none
            // access, and is tied to the PlantMaintenance JSON role.
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, JsonRoles.PlantMaintenance, ObjectCode));
            // The field, find-column and key lists are each built by the private helpers below.
            IUDOTable _table = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys());
            _table.RegisteredUDOCode = ObjectCode;
            _table.RegisteredUDOName = TableName;
            _table.ArchiveTableName = ArchiveTableName;

            // Logging, find and delete are on; archive, cancel, close, year transfer and a
            // generated default form are off.
            _table.CanLog = BoYesNoEnum.tYES;
            _table.CanFind = BoYesNoEnum.tYES;
            _table.CanArchive = BoYesNoEnum.tNO;
            _table.CanCancel = BoYesNoEnum.tNO;
            _table.CanDelete = BoYesNoEnum.tYES;
            _table.CanClose = BoYesNoEnum.tNO;
            _table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            _table.CanYearTransfer = BoYesNoEnum.tNO;
            // The single entry is wrapped in the top-level "CT_ProcessForce" group with the
            // full/read/none option set.
            _table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations);

            return _table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Field names are given without a prefix, while the find columns refer to them with a "U_"
        /// prefix, for example "U_Active".
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> fields = new List<IUDOField>();

            #region U_Description

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Description");
                field.SetDescription("Description");
                field.SetType(BoFieldTypes.db_Alpha);
                // The description allows up to 250 characters.
                field.SetEditSize(250);

                fields.Add(field);
            }

            #endregion U_Description

            #region U_Class

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Class");
                field.SetDescription("Class");
                field.SetType(BoFieldTypes.db_Alpha);
                field.SetEditSize(100);

                fields.Add(field);
            }

            #endregion U_Class

            #region U_Active

            {
                UDOTableField field = new UDOTableField();
                field.SetName("Active");
                field.SetDescription("Active");
                field.SetType(BoFieldTypes.db_Alpha);
                // Only "Y" and "N" are accepted, and the default is "N", so a new qualification is
                // inactive until it is set.
                field.ValidValuesMD.Add("Y", "Yes");
                field.ValidValuesMD.Add("N", "No");
                field.SetEditSize(1);
                field.DefaultValue = "N";

                fields.Add(field);
            }

            #endregion U_Active

            #region U_TrainingRecord

            {
                UDOTableField field = new UDOTableField();
                field.SetName("TrainingRecord");
                field.SetDescription("Training Record");
                field.SetType(BoFieldTypes.db_Alpha);
                // Uses the same Y/N pair, also defaulting to "N".
                field.ValidValuesMD.Add("Y", "Yes");
                field.ValidValuesMD.Add("N", "No");
                field.SetEditSize(1);
                field.DefaultValue = "N";

                fields.Add(field);
            }

            #endregion U_TrainingRecord

            return fields;
        }

        /// <summary>
        /// Besides Code and the description, both flags are find columns, so searches can filter on
        /// active state and on training record.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            #region Code

            {
                UDOFindColumn column = new UDOFindColumn();
                column.SetColumnAlias("Code");
                column.SetColumnDescription("Qualification Code");

                columns.Add(column);
            }

            #endregion Code

            #region U_Description

            {
                UDOFindColumn column = new UDOFindColumn();
                column.SetColumnAlias("U_Description");
                column.SetColumnDescription("Description");

                columns.Add(column);
            }

            #endregion U_Description

            #region U_Active

            {
                UDOFindColumn column = new UDOFindColumn();
                column.SetColumnAlias("U_Active");
                column.SetColumnDescription("Active");

                columns.Add(column);
            }

            #endregion U_Active

            #region U_TrainingRecord

            {
                UDOFindColumn column = new UDOFindColumn();
                column.SetColumnAlias("U_TrainingRecord");
                column.SetColumnDescription("Training Record");

                columns.Add(column);
            }

            #endregion U_TrainingRecord

            return columns;
        }

        /// <summary>
        /// Returns an empty list, so no keys are declared.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }

        #endregion Methods
    }
}
