/*
 * Registers a master-data user object for classes. Each class carries a description, a two-letter
 * entity type and an out-of-service flag. CreateUDOTable collects header fields, find columns and
 * an empty key list from three private helpers. It builds a bott_MasterData UDOTable from them and
 * places the object under the Process Force authorization node. Logging, find and delete are on;
 * archiving, cancel, close, default form and year transfer are off.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.CommonMasterData.Class
{
    [CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public partial class ClassTable : UDOManager
    {
        public ClassTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> myAuthorizations = new List<DocumentAuthorizationInfo>();
            // Grants access under the "DORBEFEN_PMSET" group, with full, read-only and none as the
            // choices; the same group and ObjectCode pattern is used by CategoryTable.
            myAuthorizations.Add(new DocumentAuthorizationInfo(this.TableName, this.TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new[] {this.ObjectCode}));

            var headerColumns = GetHeaderColumns();
            var findColumns = GetFindColumns();
            // The helpers run before the UDOTable is built because all three lists are constructor
            // arguments.
            var HeaderKeys = GetHeaderKeys();

            // The bott_MasterData type gives each row its own Code, and that Code appears as the
            // first find column.
            IUDOTable udoTable = new UDOTable(headerColumns, findColumns, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData, HeaderKeys);
            udoTable.RegisteredUDOCode = this.ObjectCode;
            udoTable.RegisteredUDOName = this.TableName;
            // Takes the base-class archive name, even though CanArchive is set to tNO just below.
            udoTable.ArchiveTableName = this.ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // This node carries the same name, description and options as the one CategoryTable
            // builds.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, myAuthorizations);
            return udoTable;
        }

        protected override void SetChildTables()
        {
           
        }

        /// <summary>
        /// Builds three header fields; unlike CategoryTable there is no ClassCode field.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> result = new List<IUDOField>();

            UDOTableField myColumn = new UDOTableField();
            myColumn.SetName("Description");
            myColumn.SetDescription("Description");
            myColumn.SetType(BoFieldTypes.db_Alpha);
            myColumn.SetEditSize(200);
            result.Add(myColumn);


            UDOTableField U_Entity = new UDOTableField();
            U_Entity.SetName("Entity");
            U_Entity.SetDescription("Entity");
            U_Entity.SetType(BoFieldTypes.db_Alpha);
            // Codes are limited to two characters by this edit size; each of the fifteen values
            // below follows that rule.
            U_Entity.SetEditSize(2);
            U_Entity.ValidValuesMD.Add("MO", "Maintenance Order");
            U_Entity.ValidValuesMD.Add("MI", "Maintainable Item");
            U_Entity.ValidValuesMD.Add("ML", "Material List");
            U_Entity.ValidValuesMD.Add("TS", "Task");
            U_Entity.ValidValuesMD.Add("TR", "Trade");
            U_Entity.ValidValuesMD.Add("QF", "Qualification");
            U_Entity.ValidValuesMD.Add("FR", "Formula");
            U_Entity.ValidValuesMD.Add("PP", "Physical Property Formula");
            U_Entity.ValidValuesMD.Add("IP", "Item Property");
            U_Entity.ValidValuesMD.Add("IA", "Inspection Aspects");
            U_Entity.ValidValuesMD.Add("IC", "Inspection Conditions");
            U_Entity.ValidValuesMD.Add("IM", "Inspection Methods");
            U_Entity.ValidValuesMD.Add("PT", "Inspection Point Types");
            U_Entity.ValidValuesMD.Add("PS", "PM Schedule");
            U_Entity.ValidValuesMD.Add("MP", "MES Inspection Point");
            // New classes default to "MI", which is one of the listed codes.
            U_Entity.DefaultValue = "MI";
            result.Add(U_Entity);


            UDOTableField myColumn_3 = new UDOTableField();
            myColumn_3.SetName("OutOfService");
            myColumn_3.SetDescription("Out of Service");
            myColumn_3.SetType(BoFieldTypes.db_Alpha);
            // A single Y/N character; the default N marks new classes as in service.
            myColumn_3.SetEditSize(1);
            myColumn_3.ValidValuesMD.Add("Y", "Yes");
            myColumn_3.ValidValuesMD.Add("N", "No");
            myColumn_3.DefaultValue = "N";
            result.Add(myColumn_3);
            return result;
        }

        /// <summary>
        /// Code plus the three user fields, referenced by their U_-prefixed aliases.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            UDOFindColumn myColumn = new UDOFindColumn();
            myColumn.SetColumnAlias("Code");
            myColumn.SetColumnDescription("Code");
            result.Add(myColumn);


            UDOFindColumn myColumn_1 = new UDOFindColumn();
            myColumn_1.SetColumnAlias("U_Description");
            myColumn_1.SetColumnDescription("Description");
            result.Add(myColumn_1);

            UDOFindColumn myColumn_2 = new UDOFindColumn();
            myColumn_2.SetColumnAlias("U_Entity");
            myColumn_2.SetColumnDescription("Entity");
            result.Add(myColumn_2);


            UDOFindColumn myColumn_3 = new UDOFindColumn();
            myColumn_3.SetColumnAlias("U_OutOfService");
            myColumn_3.SetColumnDescription("Out of Service");
            result.Add(myColumn_3);
            return result;
        }

        /// <summary>
        /// Empty, so Code is the only identifier and no extra uniqueness is enforced.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();

            return result;
        }


    }
}
