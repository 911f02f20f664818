/*
 * Describes the employee lines of work registration as a master-data lines table of six fields. It
 * holds an employee id, a start and an end moment each split into a date column and a
 * time-subtyped date column, and a quality time number. Unlike the category table, it passes no
 * find columns or keys to UDOTable and turns on change logging only. SetChildTables is empty, so
 * nothing further is nested under it.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.WorkRegistration
{
    [TableInstall]
    public partial class WorkRegistrationEmployeesTable : UDOManager
    {
        public WorkRegistrationEmployeesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // This constructor overload takes only fields, name, description and table kind;
            // bott_MasterDataLines marks the table as lines of a master-data object.
            IUDOTable retval = new UDOTable(GetChildFields(), TableName, "Work Registration: Employees",
                BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = TableArchiveName,
                CanLog = BoYesNoEnum.tYES,
            };

            return retval;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetChildFields()
        {
            var retval = new List<IUDOField>();

            // EmpId is an integer column of width 11.
            var field = new UDOTableField
            {
                Name = "EmpId",
                Description = "Employee ID",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            retval.Add(field);

            var field2 = new UDOTableField
            {
                Name = "StartDate",
                Description = "Start Date",
                Type = BoFieldTypes.db_Date
            };
            retval.Add(field2);

            // The start moment is stored in two columns: StartDate holds the day, and this db_Date
            // field with st_Time subtype holds the time, so readers must combine both.
            var field3 = new UDOTableField
            {
                Name = "StartTime",
                Description = "Start Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retval.Add(field3);

            var field4 = new UDOTableField
            {
                Name = "EndDate",
                Description = "End Date",
                Type = BoFieldTypes.db_Date
            };
            retval.Add(field4);

            // The end moment is split the same way, with EndDate holding the day and EndTime
            // holding the time.
            var field5 = new UDOTableField
            {
                Name = "EndTime",
                Description = "End Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retval.Add(field5);

            // QualityTime is an integer of width 11; the code gives it no unit.
            var field6 = new UDOTableField
            {
                Name = "QualityTime",
                Description = "Quality Time",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            retval.Add(field6);

            return retval;
        }
    }
}
