/*
 * Declares a master-data-lines user table of resource rows: a 20-character resource code, a
 * validity period, a quantity, memo remarks and an 8-character warehouse code. CreateUDOTable
 * wraps the DefineChildFields list in a UDOTable registered under the class's TableName and
 * ObjectCode, with ArchiveTableName set and logging and archiving enabled. SetChildTables adds no
 * nested tables. Unlike the items table, this one puts the warehouse code last, after the remarks.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    [TableInstall]
    public partial class TestProtocolResourcesTable: UDOManager
    {
        public TestProtocolResourcesTable(IUIDIConnection connection):base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // bott_MasterDataLines makes each resource row a line of a parent master-data record.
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
            var rsccode = new UDOTableField();
            rsccode.SetName("RscCode");
            rsccode.SetDescription("Resource Code");
            rsccode.SetType(BoFieldTypes.db_Alpha);
            rsccode.SetEditSize(20);
            childFields.Add(rsccode);
            // ValidFrom and ValidTo are independent dates, and nothing here checks their order.
            var validFrom = new UDOTableField();
            validFrom.SetName("ValidFrom");
            validFrom.SetDescription("Valid From");
            validFrom.SetType(BoFieldTypes.db_Date);
            childFields.Add(validFrom);
            var validTo = new UDOTableField();
            validTo.SetName("ValidTo");
            validTo.SetDescription("Valid To");
            validTo.SetType(BoFieldTypes.db_Date);
            childFields.Add(validTo);
            var quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);

            // st_Quantity gives the float the company's quantity decimal places, the same as the
            // quantity field in the items table.
            quantity.SetSubType(BoFldSubTypes.st_Quantity);


            childFields.Add(quantity);

            var remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            childFields.Add(remarks);
            var whsCode = new UDOTableField();
            whsCode.SetName("WhsCode");
            whsCode.SetDescription("Warehouse Code");
            whsCode.SetType(BoFieldTypes.db_Alpha);
            // Eight characters, the same size as WhsCode in TestProtocolItemsTable, so both tables
            // can hold the same warehouse codes.
            whsCode.SetEditSize(8);
            childFields.Add(whsCode);


            return childFields;
        }

    }
}
