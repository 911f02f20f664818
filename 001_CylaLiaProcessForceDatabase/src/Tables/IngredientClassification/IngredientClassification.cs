/*
 * Defines the Ingredient Classification master-data object, which holds a code, a description, a
 * classification type and free-text remarks for each record. CreateUDOTable builds the table from
 * the header field, find column and index builders. It registers the table under UdoCode and
 * TableName and places one authorization entry under CT_ProcessForce. SetChildTables registers two
 * line tables by name, so records can carry child rows as well as the header.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.IngredientClassification
{
    [TableInstall]
    public partial class IngredientClassification : UDOManager
    {
        public IngredientClassification(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The authorization list is built after the table but is only attached at the end, so
            // these two steps do not depend on each other's order.
            var result = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, "Ingredient Classification", BoUTBTableType.bott_MasterData, GetIndexes()
                );
            
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // The entry lists UdoCode, the same code registered on the table just below, and its
            // parent id matches the CT_ProcessForce root passed to AuthorizationUDO.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName,
                "Ingredient Classification",
                "CT_ProcessForce", BoUPTOptions.bou_FullReadNone, 2, new[] {UdoCode}));
            result.RegisteredUDOCode = UdoCode;
            result.RegisteredUDOName = TableName;
            result.ArchiveTableName = ArchiveTableName;

            // Only deletion, find mode and logging are enabled. Archive, cancel, close, year
            // transfer and default form generation are all off.
            result.CanArchive = BoYesNoEnum.tNO;
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanClose = BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tYES;
            result.CanFind = BoYesNoEnum.tYES;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanYearTransfer = BoYesNoEnum.tNO;

            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                documentAuthorizationInfos);

            return result;
        }

        protected override void SetChildTables()
        {
            // The child tables are referenced only by these strings, FirstChildTable and
            // SecondChildTable, so renaming a class is not caught at compile time.
            ChildTablesClasses.AddRange(new[]
            {
                "FirstChildTable",
                "SecondChildTable"
            });
        }

        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            // A user field named Code sits beside the object's own Code column. The find column
            // U_Code and the unique index below both refer to this user field.
            IUDOField field = new UDOTableField();
            field.SetName("Code");
            field.SetDescription("Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(20);
            result.Add(field);

            IUDOField field1 = new UDOTableField();
            field1.SetName("Desc");
            field1.SetDescription("Description");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetSubType(BoFldSubTypes.st_None);
            field1.SetEditSize(100);
            result.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("ClassType");
            field2.SetDescription("Classification Type");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetSubType(BoFldSubTypes.st_None);
            field2.SetEditSize(20);
            result.Add(field2);

            // A memo field takes no edit size, unlike the three alpha fields above.
            IUDOField field3 = new UDOTableField();
            field3.SetName("Remarks");
            field3.SetDescription("Remarks");
            field3.SetType(BoFieldTypes.db_Memo);
            result.Add(field3);

            return result;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();
            // Each of the four header fields gets a find column, in the same order in which the
            // fields are declared.
            IUDOFindColumn findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_Code");
            findColumn.SetColumnDescription("Code");
            result.Add(findColumn);
            
            IUDOFindColumn findColumn2 = new UDOFindColumn();
            findColumn2.SetColumnAlias("U_Desc");
            findColumn2.SetColumnDescription("Description");
            result.Add(findColumn2);
            
            IUDOFindColumn findColumn3 = new UDOFindColumn();
            findColumn3.SetColumnAlias("U_ClassType");
            findColumn3.SetColumnDescription("Classification Type");
            result.Add(findColumn3);
            
            IUDOFindColumn findColumn4 = new UDOFindColumn();
            findColumn4.SetColumnAlias("U_Remarks");
            findColumn4.SetColumnDescription("Remarks");
            result.Add(findColumn4);
            
            return result;
        }
        
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();
            // The unique index is on the Code user field alone. For example, two records with Code
            // CL01 cannot coexist, even if their ClassType values differ.
            UDOTableKey index = new UDOTableKey("Index", TableName, new[] {"Code"});
            index.Unique = BoYesNoEnum.tYES;
            result.Add(index)
            ;
            return result;
        }
    }
}
