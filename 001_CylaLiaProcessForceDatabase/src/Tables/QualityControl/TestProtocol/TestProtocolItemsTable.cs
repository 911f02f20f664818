/*
 * Declares a master-data-lines user table listing item rows, each with a 50-character item code,
 * an 8-character warehouse code, a quantity, a validity period and memo remarks. DefineChildFields
 * builds the fields in that order, and CreateUDOTable hands them, together with the class's
 * TableName, TableDescription, ObjectCode and ArchiveTableName, to a new UDOTable with logging and
 * archiving switched on. SetChildTables adds no nested tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    [TableInstall]
    public partial class TestProtocolItemsTable : UDOManager
    {
        public TestProtocolItemsTable(IUIDIConnection connection):base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // bott_MasterDataLines ties each row to a parent master-data record; the UDO is
            // registered under the same name as the table.
            return new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
            };
        }
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            var childFields = new List<IUDOField>();

            var itemCodeField = new UDOTableField();
            itemCodeField.SetName("ItemCode");
            itemCodeField.SetDescription("Item Code");
            itemCodeField.SetType(BoFieldTypes.db_Alpha);
            itemCodeField.SetEditSize(50);
            childFields.Add(itemCodeField);
            var whsCodeField = new UDOTableField();
            whsCodeField.SetName("WhsCode");
            whsCodeField.SetDescription("Warehouse Code");
            whsCodeField.SetType(BoFieldTypes.db_Alpha);
            // Eight characters, the same size as WhsCode in TestProtocolResourcesTable, so both
            // tables can hold the same warehouse codes.
            whsCodeField.SetEditSize(8);

            childFields.Add(whsCodeField);
            
            var quantityField = new UDOTableField();
            quantityField.SetName("Quantity");
            quantityField.SetDescription("Quantity");
            quantityField.SetType(BoFieldTypes.db_Float);

            // st_Quantity gives the float the company's quantity decimal places rather than those
            // of a plain float.
            quantityField.SetSubType(BoFldSubTypes.st_Quantity);

            childFields.Add(quantityField);
            var validFromField = new UDOTableField();
            validFromField.SetName("ValidFrom");
            validFromField.SetDescription("Valid From");
            validFromField.SetType(BoFieldTypes.db_Date);


            childFields.Add(validFromField);

            // Dates take no edit size; ValidFrom and ValidTo are independent fields, and nothing
            // here checks their order.
            var validToField = new UDOTableField();
            validToField.SetName("ValidTo");
            validToField.SetDescription("Valid To");
            validToField.SetType(BoFieldTypes.db_Date);
            childFields.Add(validToField);

            var remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            // Memo remarks carry no length limit set here.
            remarksField.SetType(BoFieldTypes.db_Memo);


            childFields.Add(remarksField);




            return childFields;
        }
    }
}
