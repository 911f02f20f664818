/*
 * Registers a master-data user object for categories. Each category carries a description, an
 * entity type from a fixed list of codes, a class code and an out-of-service flag. CreateUDOTable
 * gathers header fields, find columns and an empty key list from its private helpers and builds a
 * bott_MasterData UDOTable from them. It then attaches an authorization tree that places the
 * object under the Process Force node. Apart from the extra ClassCode field and its find column,
 * the layout matches ClassTable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.CommonMasterData.Category
{
    [CylaLia.Core.DI.Setup.Attributes.TableInstall]
    public partial class CategoryTable : UDOManager
    {
        public CategoryTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {

            // The authorization list gets one entry, bound to this object through its ObjectCode.
            List<DocumentAuthorizationInfo> myAuthorizations = new List<DocumentAuthorizationInfo>();
            // Shares the "DORBEFEN_PMSET" authorization group with ClassTable, so the same user
            // rights govern both.
            myAuthorizations.Add(new DocumentAuthorizationInfo(this.TableName, this.TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new[] { this.ObjectCode }));

            var headerColumns = GetHeaderColumns();
            var findColumns = GetFindColumns();
            var HeaderKeys = GetHeaderKeys();

            // Unlike the capacity calendar line tables, this overload also receives find columns,
            // and CanFind is switched on below.
            IUDOTable udoTable = new UDOTable(headerColumns, findColumns, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterData, HeaderKeys);
            udoTable.RegisteredUDOCode = this.ObjectCode;
            udoTable.RegisteredUDOName = this.TableName;
            // The archive name comes from the UDOManager property rather than a fixed string.
            udoTable.ArchiveTableName = this.ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Wraps the entry list in a top-level "CT_ProcessForce" node with FullReadNone
            // options; ClassTable builds the identical node.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, myAuthorizations);
            return udoTable;
        }

        protected override void SetChildTables()
        {

        }

        /// <summary>
        /// Builds four header fields. User fields are stored with a U_ prefix, which is why the
        /// find columns below use aliases such as U_Description and U_Entity.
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
            // The edit size of 2 fits the two-letter codes, so any value added to this list must
            // also be exactly two characters. These fifteen codes are the same ones ClassTable
            // lists.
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
            // The default has to be one of the codes listed above.
            U_Entity.DefaultValue = "MI";
            result.Add(U_Entity);

            UDOTableField U_ClassCode = new UDOTableField();
            U_ClassCode.SetName("ClassCode");
            U_ClassCode.SetDescription("Class Code");
            U_ClassCode.SetType(BoFieldTypes.db_Alpha);
            // ClassCode is plain 50-character text with no valid-value list attached.
            U_ClassCode.SetEditSize(50);
            result.Add(U_ClassCode);

            UDOTableField myColumn_3 = new UDOTableField();
            myColumn_3.SetName("OutOfService");
            myColumn_3.SetDescription("Out of Service");
            myColumn_3.SetType(BoFieldTypes.db_Alpha);
            // A one-character Y/N flag that defaults to N, so a new category starts out in
            // service.
            myColumn_3.SetEditSize(1);
            myColumn_3.ValidValuesMD.Add("Y", "Yes");
            myColumn_3.ValidValuesMD.Add("N", "No");
            myColumn_3.DefaultValue = "N";
            result.Add(myColumn_3);
            return result;
        }

        /// <summary>
        /// Lists the built-in Code column first, then the four user fields under their U_ aliases,
        /// including U_ClassCode, which ClassTable lacks.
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

            UDOFindColumn myColumn_5 = new UDOFindColumn();
            myColumn_5.SetColumnAlias("U_ClassCode");
            myColumn_5.SetColumnDescription("Class Code");
            result.Add(myColumn_5);


            UDOFindColumn myColumn_3 = new UDOFindColumn();
            myColumn_3.SetColumnAlias("U_OutOfService");
            myColumn_3.SetColumnDescription("Out of Service");
            result.Add(myColumn_3);
            return result;
        }

        /// <summary>
        /// Returns an empty list, so this table declares no user keys and Code alone identifies a
        /// row.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();

            return result;
        }


    }
}
