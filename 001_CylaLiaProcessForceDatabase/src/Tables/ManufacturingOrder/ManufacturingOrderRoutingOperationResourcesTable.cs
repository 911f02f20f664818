/*
 * Defines the schema of a document-lines user table in SAP Business One, where each row records
 * one resource assigned to a routing operation of a manufacturing order. The constructor hands the
 * connection to the UDOManager base. CreateUDOTable takes the ordered column list built by
 * CreateFieldsForTable, wraps it in a UDOTable of type bott_DocumentLines, links it to the
 * registered UDO name and code, and turns on archiving. Each row is keyed by text and numeric
 * codes and carries four parallel phases (queue, setup, run and stock), each with time, cost,
 * rate, total-seconds, actual and start/end date-and-time columns. After these come resource type,
 * machine, quantity, project, cost-center and status columns. No child tables are declared, so the
 * column list is the whole structure this class contributes.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.Database.Tables.ManufacturingOrder
{
    [TableInstall()]
    public partial class ManufacturingOrderRoutingOperationResourcesTable : global::CylaLia.Core.DI.Setup.UDO.Model.UDOManager
    {
        /// <summary>
        /// The connection goes straight to the base constructor; this constructor does no work of
        /// its own, so any setup the table needs happens in the overrides below.
        /// </summary>
        public ManufacturingOrderRoutingOperationResourcesTable(IUIDIConnection con) : base(con) { }

        /// <summary>
        /// Left empty because this lines table declares no child tables beneath it; adding children
        /// here would change the structure of the UDO it belongs to.
        /// </summary>
        protected override void SetChildTables() { }

        /// <summary>
        /// Returns the complete, ordered column set that CreateUDOTable passes to the UDOTable
        /// constructor. A fresh list and fresh field objects are built on every call, so nothing is
        /// shared between calls.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // The single `field` variable is reused for every column, but each block begins with a
            // new UDOTableField before any setter runs. A block that skipped this `new` would
            // change the column already in the list instead of adding another one.
            IUDOField field = new UDOTableField();
            // MorCode is a text column of up to 50 characters, the widest code column here; the
            // other text codes in this table are limited to 20.
            field.SetName("MorCode");
            field.SetDescription("MOR Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(50);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RevCode");
            field.SetDescription("Revision Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RtgCode");
            field.SetDescription("Routing Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            // RtgOprCode is numeric rather than text, with an edit size of 10 digits, so it holds
            // a whole number and not a code string like the neighbouring columns.
            field.SetName("RtgOprCode");
            field.SetDescription("Routing-Operation Code");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OprCode");
            field.SetDescription("Operation Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            // RtgOprRscCode is also numeric with 10 digits; the textual resource code is stored
            // separately in RscCode, further down.
            field.SetName("RtgOprRscCode");
            field.SetDescription("ResourceCode");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            // Queue is the first of four parallel phase groups (queue, setup, run, stock). Each
            // group has a time column as a Float with Quantity subtype, followed by three cost
            // columns as Floats with Price subtype, so times and money values are formatted as
            // quantities and prices respectively.
            field.SetName("QueueTime");
            field.SetDescription("Queue Time");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QTimeCost");
            field.SetDescription("Queue Time Cost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QFixedCost");
            field.SetDescription("QFixedCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QVariableCost");
            field.SetDescription("QVariableCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SetupTime");
            field.SetDescription("Setup Time");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("STimeCost");
            field.SetDescription("Setup Time Cost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SFixedCost");
            field.SetDescription("SFixedCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SVariableCost");
            field.SetDescription("SVariableCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RunTime");
            field.SetDescription("Run Time");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RTimeCost");
            field.SetDescription("Run Time Cost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RFixedCost");
            field.SetDescription("RFixedCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RVariableCost");
            field.SetDescription("RVariableCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StockTime");
            field.SetDescription("Stock Time");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(field);

            field = new UDOTableField();
            // The stock-phase cost columns take the prefix L (LTimeCost, LFixedCost,
            // LVariableCost) while the time column is StockTime; code that builds column names
            // from a phase letter has to use L here rather than S, which the setup phase already
            // uses.
            field.SetName("LTimeCost");
            field.SetDescription("Stock Time Cost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("LFixedCost");
            field.SetDescription("LFixedCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("LVariableCost");
            field.SetDescription("LVariableCost");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            // Rate columns are three-character text, so any value written must fit in three
            // characters. The four rate columns come in run, stock, setup, queue order, which
            // differs from the order of the cost groups above.
            field.SetName("RunRate"); field.SetDescription("Run Rate"); field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StockRate"); field.SetDescription("Stock Rate"); field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SetupRate"); field.SetDescription("Setup Rate"); field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QueueRate"); field.SetDescription("Queue Rate"); field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(3);
            fields.Add(field);

            field = new UDOTableField();
            // A memo column takes no edit size, unlike the text columns, because it holds long
            // free text.
            field.SetName("Remarks"); field.SetDescription("Remarks"); field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            field = new UDOTableField();
            // RscCode is the 20-character text resource code, separate from the numeric
            // RtgOprRscCode above.
            field.SetName("RscCode");
            field.SetDescription("Resource Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            // HasCycles is a one-character text flag with no default, so rows created without a
            // value leave it empty rather than Y or N.
            field.SetName("HasCycles");
            field.SetDescription("Has Cycles");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            // An edit size of 3 limits this numeric column to three digits, so at most 999
            // resources.
            field.SetName("NrOfResources");
            field.SetDescription("Number of Resources");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(3);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("CycleCap");
            field.SetDescription("Resource capacity per Cycle");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            // The default is given as the string "1" even though the column is a Float; a new row
            // assumes a capacity of one per cycle until a value is set.
            field.DefaultValue = "1";
            fields.Add(field);

            field = new UDOTableField();
            // The four phase totals are whole-number columns with 11 digits. For example, an
            // eight-hour phase is 28800 seconds, far below that limit.
            field.SetName("RunTotal");
            field.SetDescription("Total Run Time Seconds");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SetupTotal");
            field.SetDescription("Total Setup Time Seconds");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QueueTotal");
            field.SetDescription("Total Queue Time Seconds");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StockTotal");
            field.SetDescription("Total Stock Time Seconds");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            // The Act columns use the Sum subtype, unlike the Quantity subtype of the planned
            // phase times, and also set an edit size of 20.
            field.SetName("ActRun");
            field.SetDescription("Actual Run");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ActSetup");
            field.SetDescription("Actual Setup");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ActQueue");
            field.SetDescription("Actual Queue");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ActStock");
            field.SetDescription("Actual Stock");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Sum);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            // ActCost uses the Price subtype, the same as the planned cost columns of each phase.
            field.SetName("ActCost");
            field.SetDescription("Actual Cost Value");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Price);
            fields.Add(field);

            field = new UDOTableField();
            // Each phase has a start date column and a separate start time column. The time
            // columns are declared as db_Date with the st_Time subtype, which is how the DI API
            // defines a time-of-day field, so a full start moment has to be read from and written
            // to two columns.
            field.SetName("RunStartDate");
            field.SetDescription("Run Start Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RunStartTime");
            field.SetDescription("Run Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SetupStartDate");
            field.SetDescription("Setup Start Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SetupStartTime");
            field.SetDescription("Setup Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QueueStartDate");
            field.SetDescription("Queue Start Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QueueStartTime");
            field.SetDescription("Queue Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StockStartDate");
            field.SetDescription("Stock Start Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StockStartTime");
            field.SetDescription("Stock Start Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            // TotalSeconds is numeric with 11 digits, the same width as the per-phase totals, and
            // sits between the start and end column groups.
            field.SetName("TotalSeconds");
            field.SetDescription("TotalSeconds");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            // The end date/time pairs mirror the start pairs in run, setup, queue, stock order,
            // each time again as db_Date with the st_Time subtype.
            field.SetName("RunEndDate");
            field.SetDescription("Run End Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("RunEndTime");
            field.SetDescription("Run End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SetupEndDate");
            field.SetDescription("Setup End Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("SetupEndTime");
            field.SetDescription("Setup End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QueueEndDate");
            field.SetDescription("Queue End Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("QueueEndTime");
            field.SetDescription("Queue End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StockEndDate");
            field.SetDescription("Stock End Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("StockEndTime");
            field.SetDescription("Stock End Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            field.SetEditSize(10);
            fields.Add(field);

            field = new UDOTableField();
            // RscType is a single character defaulting to "M"; IssueType further down also
            // defaults to "M", but the two are independent columns.
            field.SetName("RscType");
            field.SetDescription("ResourceType");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "M";
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("MachineCode");
            field.SetDescription("Machine Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            // Both MachineLineNum and BaseRscLine default to "0", so a row without a machine line
            // or base resource line reads as zero instead of empty.
            field.SetName("MachineLineNum");
            field.SetDescription("Machine LineNum");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            field.DefaultValue = "0";
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("IssueType");
            field.SetDescription("Issue Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "M";
            fields.Add(field);

            field = new UDOTableField();
            // Active defaults to "Y", so a new row counts as active until it is set otherwise.
            field.SetName("Active");
            field.SetDescription("Is Actve");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("BaseRscLine");
            field.SetDescription("Base Resource U_LineNum");
            field.SetType(BoFieldTypes.db_Numeric);
            field.DefaultValue = "0";
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            // Qty and PlannedQty are both Quantity-subtype Floats with an edit size of 11.
            field.SetName("Qty");
            field.SetDescription("Resource Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("PlannedQty");
            field.SetDescription("Planned Quantity");
            field.SetType(BoFieldTypes.db_Float);
            field.SetSubType(BoFldSubTypes.st_Quantity);
            field.SetEditSize(11);
            fields.Add(field);

            field = new UDOTableField();
            // Project and the five cost-center columns are 20-character text; the first cost
            // center is OcrCode with no suffix, and the others run from OcrCode2 to OcrCode5.
            field.SetName("Project");
            field.SetDescription("Project");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode");
            field.SetDescription("Cost Center");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode2");
            field.SetDescription("Cost Center 2");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode3");
            field.SetDescription("Cost Center 3");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode4");
            field.SetDescription("Cost Center 4");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("OcrCode5");
            field.SetDescription("Cost Center 5");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            // Freeze is a single-character flag defaulting to "N", so a new row starts unfrozen.
            field.SetName("Freeze");
            field.SetDescription("Task Freeze ");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            fields.Add(field);

            // The fields appear in the order they were added; a new column is added by appending
            // another block before this return.
            return fields;

        }

        /// <summary>
        /// Supplies the table definition by taking its columns from CreateFieldsForTable, then
        /// setting registration and archive settings on the table before returning it.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // bott_DocumentLines makes this a lines table, whose rows belong to a parent document
            // rather than standing alone.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            // The registered UDO name is the table's own TableName and the code is ObjectCode;
            // changing either changes which UDO this table is linked to.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            // Archiving is switched on, and the archive table name is a fixed literal rather than
            // one built from TableName, so renaming the table leaves the archive name unchanged.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_AMOR16";
            return table;
        }
    }
}
