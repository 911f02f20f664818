/*
 * Defines an allergen lines table for item details. CreateUDOTable wraps one alphanumeric AlgCode
 * field in a master-data-lines UDOTable, registers it under UdoCode and TableName, points it at
 * ArchiveTableName and turns on change logging. SetChildTables adds nothing.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetailsAllergensTable:UDOManager
    {
        public ItemDetailsAllergensTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var udoTable = new UDOTable(GetChildFields(), TableName, "Item Details: Allergens", BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOCode = UdoCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var _childFields = new List<IUDOField>();
            IUDOField field = new UDOTableField();
            field.SetName("AlgCode");
            field.SetDescription("Allergen code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetSubType(BoFldSubTypes.st_None);
            // Allergen codes are capped at 10 characters; the subtype st_None leaves the field as
            // plain text.
            field.SetEditSize(10);
            _childFields.Add(field);
            return _childFields;
        }
    }
}
