/*
 * Builds the schema for a master-data lines table of ingredient rows. GetChildFields returns a
 * 10-character ingredient code, a float value with the quantity subtype, a 20-character unit of
 * measure and a validity date range. CreateUDOTable registers these under the TableName and
 * UdoCode members with logging on and an archive table name set. No child tables are added.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetailsIngredientsTable : UDOManager
    {
        public ItemDetailsIngredientsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Unlike the other tables here, the description is a literal, and the name, code and
            // archive table come from members named TableName, UdoCode and ArchiveTableName.
            IUDOTable result = new UDOTable(GetChildFields(), TableName, "Item Details: Ingredients",
                                            BoUTBTableType.bott_MasterDataLines);
            result.RegisteredUDOCode = UdoCode;
            result.RegisteredUDOName = TableName;
            result.ArchiveTableName = ArchiveTableName;
            // This table turns on CanLog, and CanArchive is not set anywhere in this method.
            result.CanLog = BoYesNoEnum.tYES;
            return result;
        }
        /// <summary>
        /// Empty override, so the ingredients table has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var fields = new List<IUDOField>();
            //---------
            IUDOField uomField = new UDOTableField();
            // The column identifier is IgdCode with a 10-character limit; the variable name has no
            // effect on the schema.
            uomField.SetName("IgdCode");
            uomField.SetDescription("Ingredient code");
            uomField.SetType(BoFieldTypes.db_Alpha);
            uomField.SetSubType(BoFldSubTypes.st_None);
            uomField.SetEditSize(10);
            fields.Add(uomField);
            //---------
            IUDOField valueField = new UDOTableField();
            valueField.SetName("Value");
            valueField.SetDescription("Value");
            valueField.SetType(BoFieldTypes.db_Float);
            // Float fields take no edit size; st_Quantity gives the value the DI API quantity
            // subtype.
            valueField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(valueField);
            //---------
            IUDOField idgUomField = new UDOTableField();
            idgUomField.SetName("Uom");
            idgUomField.SetDescription("Unit of Measure");
            idgUomField.SetType(BoFieldTypes.db_Alpha);
            idgUomField.SetSubType(BoFldSubTypes.st_None);
            idgUomField.SetEditSize(20);
            fields.Add(idgUomField);
            //---------
            IUDOField validFromField = new UDOTableField();
            // Nothing in this definition ties ValidFrom to ValidTo, so a row may hold any pair of
            // dates.
            validFromField.SetName("ValidFrom");
            validFromField.SetDescription("Valid form");
            validFromField.SetType(BoFieldTypes.db_Date);
            fields.Add(validFromField);
            //---------
            IUDOField validToField = new UDOTableField();
            validToField.SetName("ValidTo");
            validToField.SetDescription("Valid TO");
            validToField.SetType(BoFieldTypes.db_Date);
            fields.Add(validToField);
            //--------
            return fields;
        }

    }
}
