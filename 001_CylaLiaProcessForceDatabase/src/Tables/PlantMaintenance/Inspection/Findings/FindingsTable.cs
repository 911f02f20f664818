/*
 * Defines the findings master-data object: a header table with a free-text description and a
 * Yes/No General flag, three search columns, and the ClassesTable lines as its child.
 * CreateUDOTable first builds the permission entry. It then passes the header fields, find columns
 * and an empty key list to the UDOTable constructor and sets the object's capabilities through an
 * object initializer.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Findings
{
    [TableInstall()]
    public partial class FindingsTable : UDOManager
    {
        public FindingsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // The object-code array ties this permission entry to this object alone, filed under
            // the same parent node as the other inspection setup tables.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));
            var result = new UDOTable(GetHeaderColumns(), GetFindColumns(),
                TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfos),
            };
            return result;
        }

        protected override void SetChildTables()
        {
            // The child is named by a string, so the compiler does not check it, and a rename of
            // ClassesTable has to be repeated here.
            ChildTablesClasses.AddRange(new[]{
                "ClassesTable"
            });
        }
        private List<IUDOField> GetHeaderColumns()
        {
            var rCol1 = new List<IUDOField>();
            UDOTableField ft;
            
            ft = new UDOTableField();
            ft.SetName("Description");
            ft.SetDescription("Description");
            ft.SetType(BoFieldTypes.db_Alpha);
            ft.SetEditSize(250);
            rCol1.Add(ft);
            
            ft = new UDOTableField();
            ft.SetName("General");
            ft.SetDescription("General");
            ft.SetType(BoFieldTypes.db_Alpha);
            ft.SetSubType(BoFldSubTypes.st_None);
            // Y and N are the only allowed values, and new records start as N. With an edit size
            // of 1, any further code would also have to be a single character.
            ft.ValidValuesMD.Add("Y", "Yes");
            ft.ValidValuesMD.Add("N", "No");
            ft.SetEditSize(1);
            ft.DefaultValue = "N";
            rCol1.Add(ft);
            return rCol1;
        }
        private List<IUDOFindColumn> GetFindColumns()
        {
            var rCol1 = new List<IUDOFindColumn>();
            UDOFindColumn ft;
            ft = new UDOFindColumn();
            // Code is the table's built-in key column, so it has no U_ prefix. The other aliases
            // are the user fields above with SAP Business One's U_ prefix added.
            ft.SetColumnAlias("Code");
            ft.SetColumnDescription("Code");
            rCol1.Add(ft);
            ft = new UDOFindColumn();
            ft.SetColumnAlias("U_Description");
            ft.SetColumnDescription("Description");
            rCol1.Add(ft);
            ft = new UDOFindColumn();
            ft.SetColumnAlias("U_General");
            ft.SetColumnDescription("General");
            rCol1.Add(ft);
            return rCol1;
        }
        private List<IUDOTableKey> GetHeaderKeys()
        {
            return new List<IUDOTableKey>();
        }
    }
}
