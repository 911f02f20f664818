/*
 * Defines a document-lines user table of per-employee time entries. Each row holds a resource
 * line, an employee ID, a start and an end each given as date plus time, and a team code.
 * CreateUDOTable takes the columns from GetChildFields and registers the table with UdoCode under
 * its own table name, with logging on. SetChildTables adds no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Models;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordingsAdjustment
{
    [TableInstall]
    public partial class OperationTimeRecordingsAdjustmentEmployeeTimeRecording : UDOManager
    {
        public OperationTimeRecordingsAdjustmentEmployeeTimeRecording(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var udoTable = new UDOTable(this.GetChildFields(), TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_DocumentLines);
            // Only the UDO code, UDO name, archive table and logging are set. All other capability
            // flags keep the UDOTable defaults.
            udoTable.RegisteredUDOCode = UdoCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            List<IUDOField> lines = new List<IUDOField>();
            // BaseLine, described as Resource Line, is numeric with edit size 10; EmplID below is
            // numeric with no edit size set.
            var BaseLine = new UDOTableField();
            BaseLine.SetName(nameof(EmployeeRecording.BaseLine));
            BaseLine.SetDescription("Resource Line");
            BaseLine.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            BaseLine.SetEditSize(10);
            lines.Add(BaseLine);

            var WorkerID = new UDOTableField();
            WorkerID.SetName(nameof(EmployeeRecording.EmplID));
            WorkerID.SetDescription("Employee ID");
            WorkerID.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            lines.Add(WorkerID);

            var DateFrom = new UDOTableField();
            DateFrom.SetName(nameof(EmployeeRecording.DateFrom));
            DateFrom.SetDescription("Date from");
            DateFrom.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            lines.Add(DateFrom);

            // Times sit in separate db_Date columns with the st_Time subtype, each paired with
            // DateFrom or DateTo. Reading a start or an end therefore needs both columns of its
            // pair.
            var TimeFrom = new UDOTableField();
            TimeFrom.SetName(nameof(EmployeeRecording.TimeFrom));
            TimeFrom.SetDescription("Time from:");
            TimeFrom.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            TimeFrom.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
            lines.Add(TimeFrom);

            var DateTo = new UDOTableField();
            DateTo.SetName(nameof(EmployeeRecording.DateTo));
            DateTo.SetDescription("Date To");
            DateTo.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            lines.Add(DateTo);

            var TimeTo = new UDOTableField();
            TimeTo.SetName(nameof(EmployeeRecording.TimeTo));
            TimeTo.SetDescription("Time To");
            TimeTo.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            TimeTo.SetSubType(SAPbobsCOM.BoFldSubTypes.st_Time);
            lines.Add(TimeTo);

            var teamCode = new UDOTableField();
            teamCode.SetName(nameof(EmployeeRecording.TeamCode));
            teamCode.SetDescription("Team Code");
            teamCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // st_None is set explicitly, leaving TeamCode a plain 20-character text column.
            teamCode.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            teamCode.SetEditSize(20);
            lines.Add(teamCode);
            return lines;
        }
    }
}
