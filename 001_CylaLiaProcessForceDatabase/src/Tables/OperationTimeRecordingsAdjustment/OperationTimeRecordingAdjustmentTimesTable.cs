/*
 * Defines the schema of a document-lines user table whose rows record start and end times, working
 * hours, costs and quantities. Each row refers back to a base document line, a related entry, a
 * target line and a manufacturing order line. CreateUDOTable is the entry point: it calls
 * CreateFields for the columns and CreateKeys for one index. It then registers the table under
 * ROW_TABLE_NAME and ROW_TABLE_DEFAULT_CODE, with archiving into ARCHIVE_TABLE_NAME.
 * SetChildTables adds no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.UserObjects;
using CylaLia.ProcessForce.Models;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordingsAdjustment
{
    [TableInstall]
    public partial class OperationTimeRecordingAdjustmentTimesTable : UDOManager
    {
        public OperationTimeRecordingAdjustmentTimesTable(IUIDIConnection connection)
            : base(connection)
        {
            
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.CreateFields();
            // The field and key lists are built before the UDOTable because its constructor takes
            // both. bott_DocumentLines makes this a lines table of a document object, unlike the
            // master-data lines type used by the words tables.
            var udoTable = new UDOTable(fields, ROW_TABLE_NAME, ROW_TABLE_DESCRIPTION, SAPbobsCOM.BoUTBTableType.bott_DocumentLines, this.CreateKeys());
            udoTable.RegisteredUDOName = ROW_TABLE_NAME;
            // ROW_TABLE_NAME serves as both table name and UDO name. Of the capability flags, only
            // archiving is set here; the rest keep the UDOTable defaults.
            udoTable.RegisteredUDOCode = ROW_TABLE_DEFAULT_CODE;
            // Archiving is enabled and its target table is named on the next line; the words
            // tables turn archiving off.
            udoTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return udoTable;
        }

        /// <summary>
        /// Builds the table's single secondary key: a non-unique index named Index over BaseEntry,
        /// BaseLineNum and TimeType, which suits queries filtering on that triple.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var keys = new List<IUDOTableKey>();
            // These column names are literal strings, not nameof. They must match the names that
            // SetName gives in CreateFields, so renaming BaseEntry, BaseLineNum or TimeType on the
            // model also needs an edit here.
            keys.Add(new UDOTableKey("Index", ROW_TABLE_NAME, new string[] { "BaseEntry", "BaseLineNum", "TimeType" })
            {
                Unique = SAPbobsCOM.BoYesNoEnum.tNO
            });
            return keys;
        }

        /// <summary>
        /// Each block creates one UDOTableField, names it from an
        /// OperationTimeRecordingAdjustmentTime property, sets description, type and size, then
        /// appends it. The list order is the order in which the fields reach UDOTable.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            var fields = new List<IUDOField>();
            // The column comes from SetName, not from the local variable name. Here detailCountPos
            // holds BaseEntry, from holds BaseType, orLine holds BaseLineNum and mopeLineNum holds
            // MORLineNum.
            var detailCountPos = new UDOTableField();
            detailCountPos.SetName(nameof(OperationTimeRecordingAdjustmentTime.BaseEntry));
            detailCountPos.SetDescription("Base DocEntry");
            detailCountPos.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            detailCountPos.SetEditSize(10);
            fields.Add(detailCountPos);

            // BaseType is text of up to 20 characters, while the BaseEntry and BaseDocNum columns
            // beside it are numeric.
            var from = new UDOTableField();
            from.SetName(nameof(OperationTimeRecordingAdjustmentTime.BaseType));
            from.SetDescription("Base Document Type");
            from.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            from.SetEditSize(20);
            fields.Add(from);

            var baseDocNum = new UDOTableField();
            baseDocNum.SetName(nameof(OperationTimeRecordingAdjustmentTime.BaseDocNum));
            baseDocNum.SetDescription("Base DocNum");
            baseDocNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            baseDocNum.SetEditSize(11);
            fields.Add(baseDocNum);

            var orLine = new UDOTableField();
            orLine.SetName(nameof(OperationTimeRecordingAdjustmentTime.BaseLineNum));
            orLine.SetDescription("Base LineNum");
            orLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            orLine.SetEditSize(11);
            fields.Add(orLine);

            // RelatedType, RelatedEntry and RelatedLine form a second reference next to the Base
            // columns: a 20-character type with a numeric entry and line.
            var relatedType = new UDOTableField();
            relatedType.SetName(nameof(OperationTimeRecordingAdjustmentTime.RelatedType));
            relatedType.SetDescription("Related Type");
            relatedType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            relatedType.SetEditSize(20);
            fields.Add(relatedType);

            var relatedEntry = new UDOTableField();
            relatedEntry.SetName(nameof(OperationTimeRecordingAdjustmentTime.RelatedEntry));
            relatedEntry.SetDescription("Related Entry");
            relatedEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            relatedEntry.SetEditSize(10);
            fields.Add(relatedEntry);

            var relatedLine = new UDOTableField();
            relatedLine.SetName(nameof(OperationTimeRecordingAdjustmentTime.RelatedLine));
            relatedLine.SetDescription("Related Line");
            relatedLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            relatedLine.SetEditSize(10);
            fields.Add(relatedLine);

            var mopeLineNum = new UDOTableField();
            mopeLineNum.SetName(nameof(OperationTimeRecordingAdjustmentTime.MORLineNum));
            mopeLineNum.SetDescription("Manufacturing Order Line Num");
            mopeLineNum.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            mopeLineNum.SetEditSize(10);
            fields.Add(mopeLineNum);

            // MORDocNum is stored as 20-character text, while MORDocEntry and MORLineNum are
            // numeric. Comparing it with a numeric document number therefore needs a conversion.
            var mopeDocNum = new UDOTableField();
            mopeDocNum.SetName(nameof(OperationTimeRecordingAdjustmentTime.MORDocNum));
            mopeDocNum.SetDescription("Manufacturing Order DocNum");
            mopeDocNum.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            mopeDocNum.SetEditSize(20);
            fields.Add(mopeDocNum);

            var moEntry = new UDOTableField();
            moEntry.SetName(nameof(OperationTimeRecordingAdjustmentTime.MORDocEntry));
            moEntry.SetDescription("Manufacturing Order DocEntry");
            moEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            moEntry.SetEditSize(10);
            fields.Add(moEntry);

            // Operation and resource codes are 20-character text columns.
            var oprCode = new UDOTableField();
            oprCode.SetName(nameof(OperationTimeRecordingAdjustmentTime.OprCode));
            oprCode.SetDescription("Operation Code");
            oprCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            oprCode.SetEditSize(20);
            fields.Add(oprCode);

            var rscCode = new UDOTableField();
            rscCode.SetName(nameof(OperationTimeRecordingAdjustmentTime.RscCode));
            rscCode.SetDescription("ResourceCode");
            rscCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            rscCode.SetEditSize(20);
            fields.Add(rscCode);

            // TimeType holds a single character and is the third column of the index built in
            // CreateKeys.
            var timeType = new UDOTableField();
            timeType.SetName(nameof(OperationTimeRecordingAdjustmentTime.TimeType));
            timeType.SetDescription("Time Type");
            timeType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            timeType.SetEditSize(1);
            fields.Add(timeType);

            // Start and end are each stored as a pair of columns: a plain date, plus a db_Date
            // column with the st_Time subtype for the time of day.
            var startDate = new UDOTableField();
            startDate.SetName(nameof(OperationTimeRecordingAdjustmentTime.StartDate));
            startDate.SetDescription("Start Date");
            startDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            startDate.SetEditSize(10);
            fields.Add(startDate);

            var startTime = new UDOTableField();
            startTime.SetName(nameof(OperationTimeRecordingAdjustmentTime.StartTime));
            startTime.SetDescription("StartTime");
            startTime.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            // Without st_Time this column would be a plain date and would not carry the time of
            // day.
            startTime.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
            startTime.SetEditSize(10);
            fields.Add(startTime);

            var endDate = new UDOTableField();
            endDate.SetName(nameof(OperationTimeRecordingAdjustmentTime.EndDate));
            endDate.SetDescription("End Date");
            endDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            endDate.SetEditSize(10);
            fields.Add(endDate);

            var endTime = new UDOTableField();
            endTime.SetName(nameof(OperationTimeRecordingAdjustmentTime.EndTime));
            endTime.SetDescription("End Time");
            endTime.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            endTime.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
            endTime.SetEditSize(10);
            fields.Add(endTime);

            // WorkingHours and Effort are db_Numeric, so they hold whole numbers. Fractional
            // values would need a db_Float type like the cost columns below.
            var workingHours = new UDOTableField();
            workingHours.SetName(nameof(OperationTimeRecordingAdjustmentTime.WorkingHours));
            workingHours.SetDescription("Working Hours");
            workingHours.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            workingHours.SetEditSize(11);
            fields.Add(workingHours);

            var effort = new UDOTableField();
            effort.SetName(nameof(OperationTimeRecordingAdjustmentTime.Effort));
            effort.SetDescription("Effort");
            effort.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            effort.SetEditSize(11);
            fields.Add(effort);

            var noOfResources = new UDOTableField();
            noOfResources.SetName(nameof(OperationTimeRecordingAdjustmentTime.NrOfResources));
            noOfResources.SetDescription("Number of Resources");
            noOfResources.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            // With edit size 3, NrOfResources is narrower than every other numeric column here,
            // which use 10 or 11.
            noOfResources.SetEditSize(3);
            fields.Add(noOfResources);

            // TargetEntry and TargetLieNum refer on to a target line. The property name
            // TargetLieNum is used as it stands, so the column takes that name.
            var targetEntry = new UDOTableField();
            targetEntry.SetName(nameof(OperationTimeRecordingAdjustmentTime.TargetEntry));
            targetEntry.SetDescription("TargetEntry");
            targetEntry.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            targetEntry.SetEditSize(10);
            fields.Add(targetEntry);

            var targetLine = new UDOTableField();
            targetLine.SetName(nameof(OperationTimeRecordingAdjustmentTime.TargetLieNum));
            targetLine.SetDescription("Target LineNum");
            targetLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            targetLine.SetEditSize(10);
            fields.Add(targetLine);

            var remarks = new UDOTableField();
            remarks.SetName(nameof(OperationTimeRecordingAdjustmentTime.Remarks));
            remarks.SetDescription("Remarks");
            // Remarks is a memo column with no edit size set, so its length follows the memo type.
            remarks.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fields.Add(remarks);

            var acctCode = new UDOTableField();
            acctCode.SetName(nameof(OperationTimeRecordingAdjustmentTime.AcctCode));
            acctCode.SetDescription("Account code");
            acctCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Account codes fit in 15 characters, narrower than the 20 used for the other codes.
            acctCode.SetEditSize(15);
            fields.Add(acctCode);

            // The three cost columns are floats with the price subtype and, like every float
            // column here, no edit size.
            var timeCost = new UDOTableField();
            timeCost.SetName(nameof(OperationTimeRecordingAdjustmentTime.TimeCost));
            timeCost.SetDescription("Time Cost");
            timeCost.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            timeCost.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Price);
            fields.Add(timeCost);

            var fixedCost = new UDOTableField();
            fixedCost.SetName(nameof(OperationTimeRecordingAdjustmentTime.FixedCost));
            fixedCost.SetDescription("Fixed Cost");
            fixedCost.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            fixedCost.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Price);
            fields.Add(fixedCost);

            var variablCost = new UDOTableField();
            variablCost.SetName(nameof(OperationTimeRecordingAdjustmentTime.VariableCost));
            variablCost.SetDescription("Variable Cost");
            variablCost.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            variablCost.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Price);
            fields.Add(variablCost);

            // Quantity columns use db_Float with the st_Quantity subtype, so fractional amounts
            // are kept.
            var receiptedQty = new UDOTableField();
            receiptedQty.SetName(nameof(OperationTimeRecordingAdjustmentTime.ReceiptedQty));
            receiptedQty.SetDescription("Receipted Quantity");
            receiptedQty.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            receiptedQty.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(receiptedQty);

            var project = new UDOTableField();
            project.SetName(nameof(OperationTimeRecordingAdjustmentTime.Project));
            project.SetDescription("Project");
            project.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            project.SetEditSize(20);
            fields.Add(project);

            // OcrCode through OcrCode5 are five parallel 20-character cost center columns, told
            // apart by the number in their description.
            var ocrCode = new UDOTableField();
            ocrCode.SetName(nameof(OperationTimeRecordingAdjustmentTime.OcrCode));
            ocrCode.SetDescription("Cost Center");
            ocrCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            ocrCode.SetEditSize(20);
            fields.Add(ocrCode);

            var ocrCode2 = new UDOTableField();
            ocrCode2.SetName(nameof(OperationTimeRecordingAdjustmentTime.OcrCode2));
            ocrCode2.SetDescription("Cost Center 2");
            ocrCode2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            ocrCode2.SetEditSize(20);
            fields.Add(ocrCode2);

            var ocrCode3 = new UDOTableField();
            ocrCode3.SetName(nameof(OperationTimeRecordingAdjustmentTime.OcrCode3));
            ocrCode3.SetDescription("Cost Center 3");
            ocrCode3.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            ocrCode3.SetEditSize(20);
            fields.Add(ocrCode3);

            var ocrCode4 = new UDOTableField();
            ocrCode4.SetName(nameof(OperationTimeRecordingAdjustmentTime.OcrCode4));
            ocrCode4.SetDescription("Cost Center 4");
            ocrCode4.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            ocrCode4.SetEditSize(20);
            fields.Add(ocrCode4);

            var ocrCode5 = new UDOTableField();
            ocrCode5.SetName(nameof(OperationTimeRecordingAdjustmentTime.OcrCode5));
            ocrCode5.SetDescription("Cost Center 5");
            ocrCode5.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            ocrCode5.SetEditSize(20);
            fields.Add(ocrCode5);

            var ScrapQty = new UDOTableField();
            ScrapQty.SetName(nameof(OperationTimeRecordingAdjustmentTime.ScrapQty));
            ScrapQty.SetDescription("Scrap Quantity");
            ScrapQty.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            ScrapQty.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(ScrapQty);

            var ReworkQty = new UDOTableField();
            ReworkQty.SetName(nameof(OperationTimeRecordingAdjustmentTime.ReworkQty));
            ReworkQty.SetDescription("Rework Quantity");
            ReworkQty.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            ReworkQty.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(ReworkQty);


            var Yield = new UDOTableField();
            Yield.SetName(nameof(OperationTimeRecordingAdjustmentTime.Yield));
            Yield.SetDescription("Yield");
            Yield.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            // Yield uses the st_Percentage subtype, unlike the quantity columns on either side of
            // it.
            Yield.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Percentage);
            fields.Add(Yield);

            var NetQty = new UDOTableField();
            NetQty.SetName(nameof(OperationTimeRecordingAdjustmentTime.NetQty));
            NetQty.SetDescription("NetQty");
            NetQty.SetType(SAPbobsCOM.BoFieldTypes.db_Float);
            NetQty.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Quantity);
            fields.Add(NetQty);

            // CloseTask, Closed and IsCleared are one-character flags whose DefaultValue is N. A
            // row inserted without them therefore starts with N, and code reading them compares
            // against that letter.
            var closeTask = new UDOTableField();
            closeTask.SetName(nameof(OperationTimeRecordingAdjustmentTime.CloseTask));
            closeTask.SetDescription("CloseTask");
            closeTask.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            closeTask.SetEditSize(1);
            closeTask.DefaultValue = "N";
            fields.Add(closeTask);

            var closed = new UDOTableField();
            closed.SetName(nameof(OperationTimeRecordingAdjustmentTime.Closed));
            closed.SetDescription("Is closed line");
            closed.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            closed.SetEditSize(1);
            closed.DefaultValue = "N";
            fields.Add(closed);

            var isCleared = new UDOTableField();
            isCleared.SetName(nameof(OperationTimeRecordingAdjustmentTime.IsCleared));
            isCleared.SetDescription("Is cleared line");
            isCleared.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            isCleared.SetEditSize(1);
            isCleared.DefaultValue = "N";
            fields.Add(isCleared);

            return fields;
        }

        /// <summary>
        /// Adds no child tables: this lines table has no children of its own.
        /// </summary>
        protected override void SetChildTables()
        {
            
        }
    }
}
