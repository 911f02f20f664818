/*
 * Declares the document-lines table for QC test result rows. Its columns match the item-properties
 * table, except that a 20-character UnitOfMeasure column replaces the two validity dates.
 * CreateUDOTable builds the UDOTable from DefineChildFields and sets the registration name and
 * code, the archive table, logging and archiving. It defines no index and no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    [TableInstall]
    public partial class QualityControlTestTestResultsTable : UDOManager
    {
        public QualityControlTestTestResultsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This overload takes no index list, so several result rows may share a sequence or
            // property code.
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
            // Sequence is numeric with edit size 10. Its ordering is not enforced here.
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
            // Expression holds at most 3 characters.
            expression.SetEditSize(3);
            result.Add(expression);

            IUDOField rangeValueFrom = new UDOTableField();
            rangeValueFrom.SetName("RangeValueFrom");
            rangeValueFrom.SetDescription("Range Value From");
            rangeValueFrom.SetType(BoFieldTypes.db_Float);
            // The range bounds are quantity-subtyped floats. Nothing here checks that From is not
            // greater than To.
            rangeValueFrom.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(rangeValueFrom);

            IUDOField rangeValueTo = new UDOTableField();
            rangeValueTo.SetName("RangeValueTo");
            rangeValueTo.SetDescription("Range Value To");
            rangeValueTo.SetType(BoFieldTypes.db_Float);
            rangeValueTo.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(rangeValueTo);

            IUDOField unitOfMeasure = new UDOTableField();
            unitOfMeasure.SetName("UnitOfMeasure");
            unitOfMeasure.SetDescription("Unit of Measure");
            unitOfMeasure.SetType(BoFieldTypes.db_Alpha);
            // UnitOfMeasure holds up to 20 characters. It sits after the range columns and before
            // the reference code.
            unitOfMeasure.SetEditSize(20);
            result.Add(unitOfMeasure);

            IUDOField refCode = new UDOTableField();
            refCode.SetName("RefCode");
            refCode.SetDescription("Reference Code");
            refCode.SetType(BoFieldTypes.db_Alpha);
            // RefCode is 20 characters, but TestedRefCode below is 100. A longer tested code
            // cannot be copied back into RefCode.
            refCode.SetEditSize(20);
            result.Add(refCode);

            IUDOField testedValue = new UDOTableField();
            testedValue.SetName("TestedValue");
            testedValue.SetDescription("Tested Value");
            testedValue.SetType(BoFieldTypes.db_Float);
            // TestedValue stores a numeric result as a quantity-subtyped float, alongside the
            // coded result in TestedRefCode.
            testedValue.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(testedValue);

            IUDOField testedRefCode = new UDOTableField();
            testedRefCode.SetName("TestedRefCode");
            testedRefCode.SetDescription("Tested Reference Code");
            testedRefCode.SetType(BoFieldTypes.db_Alpha);
            testedRefCode.SetEditSize(100);
            result.Add(testedRefCode);

            IUDOField passFail = new UDOTableField();
            passFail.SetName("PassFail");
            passFail.SetDescription("Pass/Fail");
            passFail.SetType(BoFieldTypes.db_Alpha);
            // PassFail holds a single character. The values it takes are not defined in this
            // table.
            passFail.SetEditSize(1);
            result.Add(passFail);

            IUDOField rsnCode = new UDOTableField();
            rsnCode.SetName("RsnCode");
            rsnCode.SetDescription("Reason Code");
            rsnCode.SetType(BoFieldTypes.db_Alpha);
            // The reason code is capped at 20 characters, the same width as the NCMR reason code
            // column.
            rsnCode.SetEditSize(20);
            result.Add(rsnCode);

            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            // Remarks is a memo column, with no edit size.
            result.Add(remarks);

            return result;
        }
    }
}
