/*
 * Declares a master-data-lines user table of property rows: a sequence number, a property code, a
 * three-character expression, a from and to value, a validity period, a unit of measure, a
 * reference code and remarks. CreateUDOTable wraps the list built by DefineChildFields in a
 * UDOTable registered under the class's TableName and ObjectCode, with ArchiveTableName set and
 * logging and archiving enabled. SetChildTables adds no nested tables. The fields repeat those of
 * TestProtocolItemPropertiesTable, with UnitOfMeasure added between ValidToDate and RefCode, so a
 * change to the size or type of a shared field here is not carried over to that class.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    [TableInstall]
    public partial class TestProtocolPropertiesTable : UDOManager
    {
        public TestProtocolPropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // bott_MasterDataLines makes the rows lines of a parent master-data record, and
            // RegisteredUDOName reuses TableName, so the UDO and the table share one name.
            return new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tYES,
            };
        }
        /// <summary>
        /// Empty because this lines table has no nested child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
        private List<IUDOField> DefineChildFields()
        {
            var childFields = new List<IUDOField>();


            var SeqNoField = new UDOTableField();
            SeqNoField.SetName("Sequence");
            SeqNoField.SetDescription("Sequence");
            SeqNoField.SetType(BoFieldTypes.db_Numeric);
            // Edit size 10 allows whole-number sequence values of up to ten digits.
            SeqNoField.SetEditSize(10);
            childFields.Add(SeqNoField);

            var PrpCodeField = new UDOTableField();
            PrpCodeField.SetName("PrpCode");
            PrpCodeField.SetDescription("Property Code");
            PrpCodeField.SetType(BoFieldTypes.db_Alpha);
            PrpCodeField.SetEditSize(20);
            childFields.Add(PrpCodeField);

            var ExpressionField = new UDOTableField();
            ExpressionField.SetName("Expression");
            ExpressionField.SetDescription("Expression");
            ExpressionField.SetType(BoFieldTypes.db_Alpha);
            // Three characters only, the same limit as in the item-properties table.
            ExpressionField.SetEditSize(3);
            childFields.Add(ExpressionField);

            var RangeValueFromField = new UDOTableField();
            RangeValueFromField.SetName("RangeValueFrom");
            RangeValueFromField.SetDescription("Range Value From");
            RangeValueFromField.SetType(BoFieldTypes.db_Float);
            // Both range bounds use the quantity subtype, so they share the company's quantity
            // decimals; nothing here checks that From is not above To.
            RangeValueFromField.SetSubType(BoFldSubTypes.st_Quantity);


            childFields.Add(RangeValueFromField);
            var RangeValueToField = new UDOTableField();
            RangeValueToField.SetName("RangeValueTo");
            RangeValueToField.SetDescription("Range Value To");
            RangeValueToField.SetType(BoFieldTypes.db_Float);
            RangeValueToField.SetSubType(BoFldSubTypes.st_Quantity);
            childFields.Add(RangeValueToField);

            // The validity period is two independent date fields with no ordering enforced here.
            var ValidFromDateField = new UDOTableField();
            ValidFromDateField.SetName("ValidFromDate");
            ValidFromDateField.SetDescription("Valid From Date");
            ValidFromDateField.SetType(BoFieldTypes.db_Date);
            childFields.Add(ValidFromDateField);

            var ValidToDateField = new UDOTableField();
            ValidToDateField.SetName("ValidToDate");
            ValidToDateField.SetDescription("Valid To Date");
            ValidToDateField.SetType(BoFieldTypes.db_Date);
            childFields.Add(ValidToDateField);

            // UnitOfMeasure is the one field this table has beyond the item-properties table; at
            // 20 characters it matches the property and reference codes.
            var UnitOfMeasureField = new UDOTableField();
            UnitOfMeasureField.SetName("UnitOfMeasure");
            UnitOfMeasureField.SetDescription("Unit of Measure");
            UnitOfMeasureField.SetType(BoFieldTypes.db_Alpha);
            UnitOfMeasureField.SetEditSize(20);
            childFields.Add(UnitOfMeasureField);

            var RefCodeField = new UDOTableField();
            RefCodeField.SetName("RefCode");
            RefCodeField.SetDescription("Reference Code");
            RefCodeField.SetType(BoFieldTypes.db_Alpha);
            RefCodeField.SetEditSize(20);
            childFields.Add(RefCodeField);

            var RemarksField = new UDOTableField();
            RemarksField.SetName("Remarks");
            RemarksField.SetDescription("Remarks");
            // Memo fields take no edit size.
            RemarksField.SetType(BoFieldTypes.db_Memo);


            childFields.Add(RemarksField);




            return childFields;
        }
    }
}
