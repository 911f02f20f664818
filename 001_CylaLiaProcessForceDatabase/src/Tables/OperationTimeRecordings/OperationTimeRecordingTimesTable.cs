/*
 * Defines the SAP Business One user table that stores time-recording rows for manufacturing-order
 * operations, along with the settings it is registered with. CreateUDOTable builds the table from
 * CreateFields and CreateKeys. It names the table with ROW_TABLE_NAME and ROW_TABLE_DESCRIPTION
 * and makes it a document-lines table that can be archived to ARCHIVE_TABLE_NAME. Each row points
 * to an order line through BaseEntry and BaseLineNum and carries a TimeType, start and end stamps,
 * hours, costs, quantities, dimension codes and three one-character flags. The class declares no
 * child tables of its own.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Database;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordings
{
    [TableInstall()]
    public partial class OperationTimeRecordingTimesTable: UDOManager
    {
        /// <summary>
        /// Only hands the connection to UDOManager; all table setup lives in the overrides below.
        /// </summary>
        public OperationTimeRecordingTimesTable(IUIDIConnection connection) : base(connection)
        {
            
        }

        /// <summary>
        /// Builds the definition as a bott_DocumentLines table, so it holds line rows rather than
        /// document headers; fields are passed first, then the key list from CreateKeys.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> udoTableFieldsList = CreateFields();
            IUDOTable result = new UDOTable(udoTableFieldsList,
                                            ROW_TABLE_NAME,
                                            ROW_TABLE_DESCRIPTION,
                                            BoUTBTableType.bott_DocumentLines,
                                            CreateKeys()
                                            );
            // The registered name and the table name are the same constant, so changing
            // ROW_TABLE_NAME renames both, while the registered code comes separately from
            // ROW_TABLE_DEFAULT_CODE.
            result.RegisteredUDOName = ROW_TABLE_NAME;
            result.RegisteredUDOCode = ROW_TABLE_DEFAULT_CODE;
            
            // Archiving is switched on and pointed at ARCHIVE_TABLE_NAME, and both values travel
            // together in the returned definition.
            result.CanArchive = BoYesNoEnum.tYES;
            result.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return result;
        }

        /// <summary>
        /// Returns a single index; the adjustment header below returns an empty list instead and so
        /// gets no extra key.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            List<IUDOTableKey> result = new List<IUDOTableKey>();
            // The key spans BaseEntry, BaseLineNum and TimeType, which place a row on an order
            // line and a kind of time; all three must exist in CreateFields under exactly these
            // names, without the U_ prefix.
            IUDOTableKey baseKey = new UDOTableKey("Index", ROW_TABLE_NAME, "BaseEntry", "BaseLineNum", "TimeType");
            baseKey.Unique = BoYesNoEnum.tNO;
            result.Add(baseKey);
            return result;
        }

        /// <summary>
        /// Builds the column list in a fixed order. Names are given without the U_ prefix that SAP
        /// Business One adds to user fields. For Alpha fields the edit size is a maximum length,
        /// for Numeric fields it is a digit count, and memo and float fields get no size.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            // BaseEntry and BaseLineNum are the numeric link to the order and its line; BaseDocNum
            // keeps the order's number alongside them as text of up to 20 characters.
            IUDOField baseEntryField = new UDOTableField();
            baseEntryField.SetName("BaseEntry");
            baseEntryField.SetDescription("Manufacturing Order DocEntry");
            baseEntryField.SetType(BoFieldTypes.db_Numeric);
            baseEntryField.SetEditSize(10);
            result.Add(baseEntryField);

            IUDOField baseDocNumField = new UDOTableField();
            baseDocNumField.SetName("BaseDocNum");
            baseDocNumField.SetDescription("Manufacturing Order DocNum");
            baseDocNumField.SetType(BoFieldTypes.db_Alpha);
            baseDocNumField.SetEditSize(20);
            result.Add(baseDocNumField);

            IUDOField baseLineNumField = new UDOTableField();
            baseLineNumField.SetName("BaseLineNum");
            baseLineNumField.SetDescription("Manufacturing Order LineNum");
            baseLineNumField.SetType(BoFieldTypes.db_Numeric);
            baseLineNumField.SetEditSize(11);
            result.Add(baseLineNumField);

            // RelatedType, RelatedEntry and RelatedLine form a second reference made of a type
            // string of up to 20 characters plus two numbers of up to 10 digits.
            IUDOField relatedTypeField = new UDOTableField();
            relatedTypeField.SetName("RelatedType");
            relatedTypeField.SetDescription("Related Type");
            relatedTypeField.SetType(BoFieldTypes.db_Alpha);
            relatedTypeField.SetEditSize(20);
            result.Add(relatedTypeField);

            IUDOField relatedEntryField = new UDOTableField();
            relatedEntryField.SetName("RelatedEntry");
            relatedEntryField.SetDescription("Related Entry");
            relatedEntryField.SetType(BoFieldTypes.db_Numeric);
            relatedEntryField.SetEditSize(10);
            result.Add(relatedEntryField);

            IUDOField relatedLineField = new UDOTableField();
            relatedLineField.SetName("RelatedLine");
            relatedLineField.SetDescription("Related Line");
            relatedLineField.SetType(BoFieldTypes.db_Numeric);
            relatedLineField.SetEditSize(10);
            result.Add(relatedLineField);

            // Operation and resource codes are plain text of up to 20 characters; nothing here
            // ties them to another table.
            IUDOField operationCodeField = new UDOTableField();
            operationCodeField.SetName("OprCode");
            operationCodeField.SetDescription("Operation Code");
            operationCodeField.SetType(BoFieldTypes.db_Alpha);
            operationCodeField.SetEditSize(20);
            result.Add(operationCodeField);

            IUDOField resourceCodeField = new UDOTableField();
            resourceCodeField.SetName("RscCode");
            resourceCodeField.SetDescription("ResourceCode");
            resourceCodeField.SetType(BoFieldTypes.db_Alpha);
            resourceCodeField.SetEditSize(20);
            result.Add(resourceCodeField);
      
            // TimeType holds one character and is part of the index in CreateKeys, so any change
            // to its name must be made there too.
            IUDOField TimeTypeField = new UDOTableField();
            TimeTypeField.SetName("TimeType");
            TimeTypeField.SetDescription("Time Type");
            TimeTypeField.SetType(BoFieldTypes.db_Alpha);
            TimeTypeField.SetEditSize(1);
            result.Add(TimeTypeField);

            // Dates and times are separate columns: StartDate and EndDate are plain dates, while
            // StartTime and EndTime are date fields with the st_Time subtype, which holds a time
            // of day.
            IUDOField StartDateField = new UDOTableField();
            StartDateField.SetName("StartDate");
            StartDateField.SetDescription("Start Date");
            StartDateField.SetType(BoFieldTypes.db_Date);
            StartDateField.SetEditSize(10);
            result.Add(StartDateField);

            IUDOField StartTimeField = new UDOTableField();
            StartTimeField.SetName("StartTime");
            StartTimeField.SetDescription("StartTime");
            StartTimeField.SetType(BoFieldTypes.db_Date);
            StartTimeField.SetSubType(BoFldSubTypes.st_Time);
            StartTimeField.SetEditSize(10);
            result.Add(StartTimeField);

            IUDOField EndDateField = new UDOTableField();
            EndDateField.SetName("EndDate");
            EndDateField.SetDescription("End Date");
            EndDateField.SetType(BoFieldTypes.db_Date);
            EndDateField.SetEditSize(10);
            result.Add(EndDateField);

            IUDOField EndTimeField = new UDOTableField();
            EndTimeField.SetName("EndTime");
            EndTimeField.SetDescription("End Time");
            EndTimeField.SetType(BoFieldTypes.db_Date);
            EndTimeField.SetSubType(BoFldSubTypes.st_Time);
            EndTimeField.SetEditSize(10);
            result.Add(EndTimeField);

            // WorkingHours, Effort and NrOfResources are Numeric, so they store whole numbers;
            // NrOfResources allows 3 digits, at most 999.
            IUDOField WorkingHoursField = new UDOTableField();
            WorkingHoursField.SetName("WorkingHours");
            WorkingHoursField.SetDescription("Working Hours");
            WorkingHoursField.SetType(BoFieldTypes.db_Numeric);
            WorkingHoursField.SetEditSize(11);
            result.Add(WorkingHoursField);

            IUDOField EffortField = new UDOTableField();
            EffortField.SetName("Effort");
            EffortField.SetDescription("Effort");
            EffortField.SetType(BoFieldTypes.db_Numeric);
            EffortField.SetEditSize(11);
            result.Add(EffortField);

            IUDOField NrOfResourcesField = new UDOTableField();
            NrOfResourcesField.SetName("NrOfResources");
            NrOfResourcesField.SetDescription("Number of Resources");
            NrOfResourcesField.SetType(BoFieldTypes.db_Numeric);
            NrOfResourcesField.SetEditSize(3);
            result.Add(NrOfResourcesField);

            // TargetEntry and the following field hold a numeric reference to a target entry and
            // line of up to 10 digits each.
            IUDOField TargetEntryField = new UDOTableField();
            TargetEntryField.SetName("TargetEntry");
            TargetEntryField.SetDescription("TargetEntry");
            TargetEntryField.SetType(BoFieldTypes.db_Numeric);
            TargetEntryField.SetEditSize(10);
            result.Add(TargetEntryField);

            IUDOField TargetLineNumField = new UDOTableField();
            TargetLineNumField.SetName("TargetLieNum");
            TargetLineNumField.SetDescription("Target LineNum");
            TargetLineNumField.SetType(BoFieldTypes.db_Numeric);
            TargetLineNumField.SetEditSize(10);
            result.Add(TargetLineNumField);

            // The memo field has no edit size, unlike the Alpha fields around it.
            IUDOField remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            remarksField.SetType(BoFieldTypes.db_Memo);
            result.Add(remarksField);

            // AcctCode is limited to 15 characters, shorter than the 20 used for the other code
            // fields.
            IUDOField AcctCodeField = new UDOTableField();
            AcctCodeField.SetName("AcctCode");
            AcctCodeField.SetDescription("Account code");
            AcctCodeField.SetType(BoFieldTypes.db_Alpha);
            AcctCodeField.SetEditSize(15);
            result.Add(AcctCodeField);

            // The three cost fields use the float type with the st_Price subtype, so their
            // decimals follow the company's price setting rather than a size given here.
            IUDOField TimeCostField = new UDOTableField();
            TimeCostField.SetName("TimeCost");
            TimeCostField.SetDescription("Time Cost");
            TimeCostField.SetType(BoFieldTypes.db_Float);
            TimeCostField.SetSubType(BoFldSubTypes.st_Price);
            result.Add(TimeCostField);

            IUDOField FixedCostField = new UDOTableField();
            FixedCostField.SetName("FixedCost");
            FixedCostField.SetDescription("Fixed Cost");
            FixedCostField.SetType(BoFieldTypes.db_Float);
            FixedCostField.SetSubType(BoFldSubTypes.st_Price);
            result.Add(FixedCostField);

            IUDOField VariableCostField = new UDOTableField();
            VariableCostField.SetName("VariableCost");
            VariableCostField.SetDescription("Variable Cost");
            VariableCostField.SetType(BoFieldTypes.db_Float);
            VariableCostField.SetSubType(BoFldSubTypes.st_Price);
            result.Add(VariableCostField);

            // ReceiptedQty, ScrapQty, ReworkQty and NetQty use the quantity subtype; the
            // adjustment header has its own ReceiptedQty with the same type.
            IUDOField ReceiptedQtyField = new UDOTableField();
            ReceiptedQtyField.SetName("ReceiptedQty");
            ReceiptedQtyField.SetDescription("Receipted Quantity");
            ReceiptedQtyField.SetType(BoFieldTypes.db_Float);
            ReceiptedQtyField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(ReceiptedQtyField);

            // Project and the cost centers OcrCode to OcrCode5 are each 20 characters of text;
            // they are declared as the concrete UDOTableField but go into the same IUDOField list.
            UDOTableField projectField = new UDOTableField();
            projectField.SetName("Project");
            projectField.SetDescription("Project");
            projectField.SetType(BoFieldTypes.db_Alpha);
            projectField.SetEditSize(20);
            result.Add(projectField);

            UDOTableField ocrCodeField = new UDOTableField();
            ocrCodeField.SetName("OcrCode");
            ocrCodeField.SetDescription("Cost Center");
            ocrCodeField.SetType(BoFieldTypes.db_Alpha);
            ocrCodeField.SetEditSize(20);
            result.Add(ocrCodeField);

            UDOTableField ocrCode2Field = new UDOTableField();
            ocrCode2Field.SetName("OcrCode2");
            ocrCode2Field.SetDescription("Cost Center 2");
            ocrCode2Field.SetType(BoFieldTypes.db_Alpha);
            ocrCode2Field.SetEditSize(20);
            result.Add(ocrCode2Field);

            UDOTableField ocrCode3Field = new UDOTableField();
            ocrCode3Field.SetName("OcrCode3");
            ocrCode3Field.SetDescription("Cost Center 3");
            ocrCode3Field.SetType(BoFieldTypes.db_Alpha);
            ocrCode3Field.SetEditSize(20);
            result.Add(ocrCode3Field);

            UDOTableField ocrCode4Field = new UDOTableField();
            ocrCode4Field.SetName("OcrCode4");
            ocrCode4Field.SetDescription("Cost Center 4");
            ocrCode4Field.SetType(BoFieldTypes.db_Alpha);
            ocrCode4Field.SetEditSize(20);
            result.Add(ocrCode4Field);

            UDOTableField ocrCode5Field = new UDOTableField();
            ocrCode5Field.SetName("OcrCode5");
            ocrCode5Field.SetDescription("Cost Center 5");
            ocrCode5Field.SetType(BoFieldTypes.db_Alpha);
            ocrCode5Field.SetEditSize(20);
            result.Add(ocrCode5Field);

            IUDOField scrapQtyField = new UDOTableField();
            scrapQtyField.SetName("ScrapQty");
            scrapQtyField.SetDescription("Scrap Quantity");
            scrapQtyField.SetType(BoFieldTypes.db_Float);
            scrapQtyField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(scrapQtyField);
            
            IUDOField reworkQtyField = new UDOTableField();
            reworkQtyField.SetName("ReworkQty");
            reworkQtyField.SetDescription("Rework Quantity");
            reworkQtyField.SetType(BoFieldTypes.db_Float);
            reworkQtyField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(reworkQtyField);
            
            // Yield is the only field in this table with the percentage subtype.
            IUDOField yieldField = new UDOTableField();
            yieldField.SetName("Yield");
            yieldField.SetDescription("Yield");
            yieldField.SetType(BoFieldTypes.db_Float);
            yieldField.SetSubType(BoFldSubTypes.st_Percentage);
            result.Add(yieldField);
            
            IUDOField netQtyField = new UDOTableField();
            netQtyField.SetName("NetQty");
            netQtyField.SetDescription("NetQty");
            netQtyField.SetType(BoFieldTypes.db_Float);
            netQtyField.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(netQtyField);
            
            // CloseTask, Closed and IsCleared are one-character fields that default to "N", so a
            // new row starts with all three set to "N".
            UDOTableField closeTask = new UDOTableField();
            closeTask.SetName("CloseTask");
            closeTask.SetDescription("CloseTask");
            closeTask.SetType(BoFieldTypes.db_Alpha);
            closeTask.SetEditSize(1);
            closeTask.DefaultValue = "N";
            result.Add(closeTask);

            UDOTableField closedField = new UDOTableField();
            closedField.SetName("Closed");
            closedField.SetDescription("Is closed line");
            closedField.SetType(BoFieldTypes.db_Alpha);
            closedField.SetEditSize(1);
            closedField.DefaultValue = "N";
            result.Add(closedField);
            
            UDOTableField isClearedField = new UDOTableField();
            isClearedField.SetName("IsCleared");
            isClearedField.SetDescription("Is cleared line");
            isClearedField.SetType(BoFieldTypes.db_Alpha);
            isClearedField.SetEditSize(1);
            isClearedField.DefaultValue = "N";
            result.Add(isClearedField);

            // Nothing here checks for duplicate names, so each SetName must stay distinct for the
            // fields to be created.
            return result;
        }

        /// <summary>
        /// Left empty because this rows table has no children, unlike the adjustment header, which
        /// lists its children by class name.
        /// </summary>
        protected override void SetChildTables()
        {
           
        }
    }
}
