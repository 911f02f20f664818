/*
 * Defines the classification line table of the ingredient master data object, with one
 * classification code per row. CreateUDOTable wraps the single column from GetChildFields in a
 * master-data-lines UDOTable named from the inherited properties and enables logging.
 * SetChildTables stays empty because line tables have no children.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    [TableInstall]
    public partial class IngredientClassificationsTable : UDOManager
    {
        public IngredientClassificationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
             IUDOTable UDOTable = 
                 new UDOTable(GetChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
             UDOTable.RegisteredUDOCode = UdoCode;
             UDOTable.RegisteredUDOName = TableName;
             UDOTable.ArchiveTableName = ArchiveTableName;
             UDOTable.CanLog = BoYesNoEnum.tYES;
             return UDOTable;
        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> fieldsCol = new List<IUDOField>();
            IUDOField field = new UDOTableField();

            field.SetName("ClassCode");
            field.SetDescription("Classification Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            // Twenty characters, matching the ClassCode column that the certificate line table
            // carries, so a certificate can point at one of these classifications.
            field.SetEditSize(20);
            fieldsCol.Add(field);

            return fieldsCol;
        }
    }
}
