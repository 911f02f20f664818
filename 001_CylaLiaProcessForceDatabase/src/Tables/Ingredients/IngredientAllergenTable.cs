/*
 * Defines the allergen line table that belongs to the ingredient master data object. It is a
 * master-data-lines table with one code column per row. CreateUDOTable builds the table from
 * GetChildFields and the inherited table name, description, object code and archive name, and
 * turns on change logging. SetChildTables adds nothing, because a line table has no children of
 * its own.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Ingredients
{
    [TableInstall]
    public partial class IngredientAllergenTable : UDOManager
    {
        public IngredientAllergenTable(IUIDIConnection connection) : base(connection)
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

        /// <summary>
        /// Builds a single-column layout. AlgCode holds up to 10 characters, the same width as the
        /// Code header field of ingredient master data.
        /// </summary>
        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> fieldsCol = new List<IUDOField>();
            IUDOField field = new UDOTableField();

            field.SetName("AlgCode");
            field.SetDescription("Allergen Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            field.SetEditSize(10);
            fieldsCol.Add(field);

            return fieldsCol;
        }
    }
}
