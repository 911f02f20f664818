/*
 * Defines the header of an employee calendar as a master-data user-defined object. It has one
 * numeric EmployeeId field, a unique index on that field and two find columns. CreateUDOTable
 * builds the description from the private helpers and sets the object's abilities. SetChildTables
 * names the three line tables of this namespace. Unlike the calendar template header, no
 * authorization is attached here.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Calendars.EmployeeCalendar
{
    [TableInstall]
    public partial class EmployeeCalendarTable : UDOManager
    {
        public EmployeeCalendarTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // A master-data header built with the inherited names. The braces that follow are an
            // ordinary block that runs after construction.
            IUDOTable table = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterData, GetIndexes());
            {
                table.RegisteredUDOCode = UdoCode;
                table.RegisteredUDOName = UdoDescription;
                table.ArchiveTableName = ArchiveTableName;
                // Of the flags set here, only delete, find and logging are enabled. Archive,
                // cancel, close, default form and year transfer stay off.
                table.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
                table.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
                table.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
                table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
                table.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            }
            return table;
        }

        protected override void SetChildTables()
        {
            // Here nameof resolves to the line classes of this namespace, but it yields only their
            // simple names, such as WorkingHoursTable.
            ChildTablesClasses.AddRange(new[] { nameof(WorkingHoursTable), nameof(WorkingHoursExceptionsTable), nameof(HolidaysTable) });
        }

        private List<IUDOField> GetHeaderFields()
        {
            var fields = new List<IUDOField>();
            {
                var field = new UDOTableField();
                // Numeric employee key of up to 11 digits, and the only header field.
                field.SetName("EmployeeId");
                field.SetDescription("Employee ID");
                field.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
                field.SetEditSize(11);
                fields.Add(field);
            }
            return fields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();
            {
                var column = new UDOFindColumn();
                column.SetColumnAlias("Code");
                column.SetColumnDescription("Code");
                columns.Add(column);
            }
            {
                var column = new UDOFindColumn();
                // Searches the employee field by its database name with the U_ prefix. Its label
                // reads Employee Code.
                column.SetColumnAlias("U_EmployeeId");
                column.SetColumnDescription("Employee Code");
                columns.Add(column);
            }
            return columns;
        }

        private List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();
            // One calendar per employee: a second record with EmployeeId 42 is rejected by this
            // unique key.
            var primaryIndex = new UDOTableKey($"Index", TableName, new string[] { "EmployeeId" });
            primaryIndex.Unique = SAPbobsCOM.BoYesNoEnum.tYES;
            indexes.Add(primaryIndex);
            return indexes;
        }
    }
}
