/*
 * Defines the columns of a master-data-lines user table whose rows pair a property code with a
 * three-character expression, a from and to value, a validity period, a reference code and
 * remarks, ordered by a sequence number. CreateUDOTable wraps the list from DefineChildFields in a
 * UDOTable registered with the class's TableName and ObjectCode, with ArchiveTableName set and
 * logging and archiving enabled. SetChildTables adds no nested tables. The field set is the same
 * as TestProtocolPropertiesTable's except that this table has no UnitOfMeasure field, so a change
 * to a shared field here is not carried over to that class.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocol
{
    [TableInstall]
    public partial class TestProtocolItemPropertiesTable : UDOManager
    {
        public TestProtocolItemPropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            // The table type marks rows as lines of a master-data object, and RegisteredUDOName
            // equals TableName, so renaming the table renames the UDO too.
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
        /// Left empty because this lines table has no nested child tables.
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
            // db_Numeric with edit size 10 stores whole numbers of up to ten digits.
            SeqNoField.SetType(BoFieldTypes.db_Numeric);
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
            // Only three characters fit, so any value stored as the expression must be that short.
            ExpressionField.SetEditSize(3);
            childFields.Add(ExpressionField);

            var RangeValueFromField = new UDOTableField();
            RangeValueFromField.SetName("RangeValueFrom");
            RangeValueFromField.SetDescription("Range Value From");
            RangeValueFromField.SetType(BoFieldTypes.db_Float);
            // The st_Quantity subtype gives the float the company's quantity decimal places, and
            // both range bounds use it, so they round to the same number of decimals; nothing here
            // checks that From is not above To.
            RangeValueFromField.SetSubType(BoFldSubTypes.st_Quantity);


            childFields.Add(RangeValueFromField);
            var RangeValueToField = new UDOTableField();
            RangeValueToField.SetName("RangeValueTo");
            RangeValueToField.SetDescription("Range Value To");
            RangeValueToField.SetType(BoFieldTypes.db_Float);
            RangeValueToField.SetSubType(BoFldSubTypes.st_Quantity);
            childFields.Add(RangeValueToField);

            // The validity period is two separate date fields, and nothing here requires
            // ValidFromDate to fall on or before ValidToDate.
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

            var RefCodeField = new UDOTableField();
            // Twenty characters, the same size as PrpCode.
            RefCodeField.SetName("RefCode");
            RefCodeField.SetDescription("Reference Code");
            RefCodeField.SetType(BoFieldTypes.db_Alpha);
            RefCodeField.SetEditSize(20);
            childFields.Add(RefCodeField);

            var RemarksField = new UDOTableField();
            RemarksField.SetName("Remarks");
            RemarksField.SetDescription("Remarks");
            // Memo fields take no edit size, unlike the alpha fields above.
            RemarksField.SetType(BoFieldTypes.db_Memo);


            childFields.Add(RemarksField);
            return childFields;



        }
    }
}
