/*
 * Declares the document-lines table that stores item property checks for a QC test. Each row holds
 * a sequence and a property code, an expression, a numeric range and validity dates. It also holds
 * the tested value or reference code, a pass/fail flag, a reason code and remarks. CreateUDOTable
 * builds the UDOTable from DefineChildFields and sets the registration name and code, the archive
 * table, logging and archiving. No index or child table is defined.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    [TableInstall]
    public partial class QualityControlTestItemPropertiesTable : UDOManager
    {
        public QualityControlTestItemPropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This overload takes no index list, so rows here have no uniqueness rule.
            var result = new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.ArchiveTableName = ArchiveTableName;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanArchive = BoYesNoEnum.tYES;

            return result;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            var result = new List<IUDOField>();
            IUDOField sequence = new UDOTableField();
            sequence.SetName("Sequence");
            sequence.SetDescription("Sequence");
            sequence.SetType(BoFieldTypes.db_Numeric);
            // Sequence is numeric with edit size 10. Nothing in this class enforces ordering or
            // uniqueness on it.
            sequence.SetEditSize(10);
            result.Add(sequence);

            IUDOField propertyCode = new UDOTableField();
            propertyCode.SetName("PrpCode");
            propertyCode.SetDescription("Property Code");
            propertyCode.SetType(BoFieldTypes.db_Alpha);
            propertyCode.SetEditSize(20);
            result.Add(propertyCode);

            IUDOField expression = new UDOTableField();
            expression.SetName("Expression");
            expression.SetDescription("Expression");
            expression.SetType(BoFieldTypes.db_Alpha);
            // Expression is limited to 3 characters. Any code stored here must fit that width.
            expression.SetEditSize(3);
            result.Add(expression);

            IUDOField rangeValueFrom = new UDOTableField();
            rangeValueFrom.SetName("RangeValueFrom");
            rangeValueFrom.SetDescription("Range Value From");
            // Both range bounds are floats with the quantity subtype. Nothing here checks that
            // From is not greater than To.
            rangeValueFrom.SetType(BoFieldTypes.db_Float);
            rangeValueFrom.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(rangeValueFrom);

            IUDOField rangeValueTo = new UDOTableField();
            rangeValueTo.SetName("RangeValueTo");
            rangeValueTo.SetDescription("Range Value To");
            rangeValueTo.SetType(BoFieldTypes.db_Float);
            rangeValueTo.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(rangeValueTo);

            IUDOField validFromDate = new UDOTableField();
            validFromDate.SetName("ValidFromDate");
            validFromDate.SetDescription("Valid From Date");
            // The two date fields carry no edit size. Their width comes from the date type.
            validFromDate.SetType(BoFieldTypes.db_Date);
            result.Add(validFromDate);

            IUDOField validToDate = new UDOTableField();
            validToDate.SetName("ValidToDate");
            validToDate.SetDescription("Valid To Date");
            validToDate.SetType(BoFieldTypes.db_Date);
            result.Add(validToDate);

            IUDOField refCode = new UDOTableField();
            refCode.SetName("RefCode");
            refCode.SetDescription("Reference Code");
            refCode.SetType(BoFieldTypes.db_Alpha);
            // RefCode allows 20 characters. The TestedRefCode further down allows 100, so a tested
            // code longer than 20 will not fit back into RefCode.
            refCode.SetEditSize(20);
            result.Add(refCode);

            IUDOField testedValue = new UDOTableField();
            testedValue.SetName("TestedValue");
            testedValue.SetDescription("Tested Value");
            testedValue.SetType(BoFieldTypes.db_Float);
            testedValue.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(testedValue);

            IUDOField testedRefCode = new UDOTableField();
            testedRefCode.SetName("TestedRefCode");
            testedRefCode.SetDescription("Tested Reference Code");
            testedRefCode.SetType(BoFieldTypes.db_Alpha);
            // TestedRefCode sits beside TestedValue, so a row can record either a numeric result
            // or a coded one.
            testedRefCode.SetEditSize(100);
            result.Add(testedRefCode);

            IUDOField passFail = new UDOTableField();
            passFail.SetName("PassFail");
            passFail.SetDescription("Pass/Fail");
            passFail.SetType(BoFieldTypes.db_Alpha);
            // PassFail is a single character. The meaning of each value is not defined in this
            // table.
            passFail.SetEditSize(1);
            result.Add(passFail);

            IUDOField rsnCode = new UDOTableField();
            rsnCode.SetName("RsnCode");
            rsnCode.SetDescription("Reason Code");
            rsnCode.SetType(BoFieldTypes.db_Alpha);
            rsnCode.SetEditSize(20);
            result.Add(rsnCode);

            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            // Remarks is a memo column, so its length is not limited by an edit size.
            remarks.SetType(BoFieldTypes.db_Memo);
            result.Add(remarks);

            return result;
        }
    }
}
