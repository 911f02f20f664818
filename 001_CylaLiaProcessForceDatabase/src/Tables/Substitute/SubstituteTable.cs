/*
 * Defines the header of the substitute object. It is a master-data table whose name, description
 * and object code come from base-class properties, with one Remarks column, a find column on Code
 * and an authorization entry in the ProcessForce group. CreateUDOTable assembles these parts, and
 * SetChildTables attaches the two substitute line tables by class name. Unlike its line tables,
 * this header allows Find and carries authorizations.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Substitute {
    [TableInstall]
    internal partial class SubstituteTable : UDOManager {
        public SubstituteTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> auth = new List<DocumentAuthorizationInfo>();
            // Registers one authorization entry for this object's code, with full, read-only or
            // none as the permission choices, and AuthorizationUDO below wraps that entry.
            auth.Add(new DocumentAuthorizationInfo(this.TableName, this.TableDescription, "DORBEFEN_INVTR", BoUPTOptions.bou_FullReadNone, 4, new string[] { this.ObjectCode }));
            List<IUDOField> fields = this.GetFields();
            List<IUDOFindColumn> findParams = this.GetFindColumns();
            IUDOTable table = new UDOTable(fields, findParams, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData, this.CreateKeysCollection());
            table.RegisteredUDOCode = this.ObjectCode;
            // The registered name is the table name, not the description.
            table.RegisteredUDOName = this.TableName;
            // Must match the archive names DORBEFEN_ASIT1 and DORBEFEN_ASIT2 used by the child line
            // tables.
            table.ArchiveTableName = "DORBEFEN_ASIT";
            table.CanLog = BoYesNoEnum.tYES;
            // Find is enabled here, and GetFindColumns supplies the Code column that it searches
            // on.
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, auth);
            return table;
        }

        protected override void SetChildTables() {
            // Order follows the child tables DORBEFEN_SIT1 and then DORBEFEN_SIT2; both names are class
            // names as strings.
            this.ChildTablesClasses.AddRange(new string[]{
                "SubstituteRevisionTable",
                "SubstituteBomConfigurationTable"});
        }

        private List<IUDOField> GetFields() {
            var res = new List<IUDOField>();
            IUDOField field = new UDOTableField();
            // The header keeps only a Remarks memo, and the substitute data itself sits in the
            // child line tables.
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            res.Add(field);
            return res;
        }

        private List<IUDOFindColumn> GetFindColumns() {
            var res = new List<IUDOFindColumn>();
            IUDOFindColumn col = new UDOFindColumn();
            // Code is a system column of master-data tables, so it is named without the U_ prefix
            // that user fields carry.
            col.SetColumnAlias("Code");
            col.SetColumnDescription("Code");
            res.Add(col);
            return res;
        }
        
        /// <summary>
        /// Returns an empty list, so no user-defined keys are created.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection() {
            return new List<IUDOTableKey>();
        }
    }
}
