/*
 * Defines the schema of a SAP Business One user-defined lines table (bott_MasterDataLines) whose
 * columns cover scheduling, meter readings and maintenance-order settings. CreateUDOTable ties the
 * parts together. It calls CreateFieldsForTable for the columns and CreateKeysCollection for the
 * keys, then passes both, with the class's TableName and TableDescription, to a new UDOTable.
 * After that it sets the registered name, the registered code and the capability flags on the
 * result. SetChildTables is left empty, so nothing is nested under this table.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    [TableInstall(2)]
    public partial class ServicedMIsTable : UDOManager
    {
        /// <summary>
        /// Passes the connection straight to the UDOManager base; the class keeps no state of its
        /// own beyond what the base holds.
        /// </summary>
        public ServicedMIsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the full table definition in one pass: columns first, then the table object with
        /// its keys, then the registration flags.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsForTable = CreateFieldsForTable();
            // The table type bott_MasterDataLines makes this a lines table of master-data kind
            // rather than a header table, which is why it declares no children of its own.
            IUDOTable uDOTable = new UDOTable(fieldsForTable, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            // The registered object name reuses TableName, so the table and its registered object
            // share one string and a rename affects both.
            uDOTable.RegisteredUDOName = TableName;
            uDOTable.RegisteredUDOCode = ObjectCode;
            // Of the capability flags set here, only CanLog and CanDelete are tYES. Find, archive,
            // cancel, close, default form and year transfer are all switched off.
            uDOTable.CanLog = BoYesNoEnum.tYES;
            uDOTable.CanFind = BoYesNoEnum.tNO;
            uDOTable.CanArchive = BoYesNoEnum.tNO;
            uDOTable.CanCancel = BoYesNoEnum.tNO;
            uDOTable.CanDelete = BoYesNoEnum.tYES;
            uDOTable.CanClose = BoYesNoEnum.tNO;
            uDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            uDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            uDOTable.ArchiveTableName = "DORBEFEN_APMS1";
            return uDOTable;
        }

        /// <summary>
        /// Empty on purpose in effect: as a lines table it has no tables beneath it to register.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            // Fields are added in a fixed order and handed to UDOTable in that same order, so new
            // columns belong at the point where they should appear.
            List<IUDOField> list = new List<IUDOField>();
            list.Add(new UDOTableField
            {
                Name = "LineCode",
                Description = "Line Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            });
            // EditSize 1 holds each of the three single-letter codes; a row that gives no value
            // takes "F".
            list.Add(new UDOTableField
            {
                Name = "PMType",
                Description = "PM Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    { "F", "Fixed" },
                    { "D", "Fixed (Duplicate)" },
                    { "V", "Variable" }
                },
                EditSize = 1,
                DefaultValue = "F"
            });
            list.Add(new UDOTableField
            {
                Name = "MICode",
                Description = "MI Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "Description",
                Description = "Description",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            });
            list.Add(new UDOTableField
            {
                Name = "MIClassCode",
                Description = "MI Class Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "MICategoryCode",
                Description = "MI Category Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "EMType",
                Description = "EM Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "MeterUnit",
                Description = "Meter Unit",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            });
            list.Add(new UDOTableField
            {
                Name = "MOTemplate",
                Description = "Template Maintenance Order",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "MOClassCode",
                Description = "MO Class Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "MOCategoryCode",
                Description = "MO Category Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "MOType",
                Description = "MO Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 10
            });
            list.Add(new UDOTableField
            {
                Name = "MOStatus",
                Description = "Maintenance Order Status",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "MOPriority",
                Description = "Priority",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            // MODuration and HoursPerDay are db_Numeric with EditSize 11, so they hold whole
            // numbers, not fractions.
            list.Add(new UDOTableField
            {
                Name = "MODuration",
                Description = "MO Duration",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            });
            list.Add(new UDOTableField
            {
                Name = "HoursPerDay",
                Description = "Hours Per Day",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            });
            // Yes/No flag limited to "Y" or "N" by its value list, defaulting to "N".
            list.Add(new UDOTableField
            {
                Name = "TimeBased",
                Description = "Time Based",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    { "Y", "Yes" },
                    { "N", "No" }
                },
                EditSize = 1,
                DefaultValue = "N"
            });
            // Single character defaulting to "N", but unlike the flags around it this field has no
            // value list, so only EditSize 1 limits what it can hold.
            list.Add(new UDOTableField
            {
                Name = "TriggeredBy",
                Description = "Triggered By",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "N"
            });
            // Dates and times are stored as pairs: each db_Date column is followed by a db_Date
            // column with subtype st_Time for the time of day. New timestamps should follow the
            // same two-column pattern.
            list.Add(new UDOTableField
            {
                Name = "RequiredDate",
                Description = "Required Date",
                Type = BoFieldTypes.db_Date
            });
            list.Add(new UDOTableField
            {
                Name = "RequiredTime",
                Description = "Required Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            });
            list.Add(new UDOTableField
            {
                Name = "StartingDate",
                Description = "Starting Date",
                Type = BoFieldTypes.db_Date
            });
            list.Add(new UDOTableField
            {
                Name = "StartingTime",
                Description = "Starting Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            });
            list.Add(new UDOTableField
            {
                Name = "CurrentTriggerDate",
                Description = "Current Trigger Date",
                Type = BoFieldTypes.db_Date
            });
            list.Add(new UDOTableField
            {
                Name = "CurrentTriggerTime",
                Description = "Current Trigger Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            });
            list.Add(new UDOTableField
            {
                Name = "LastTriggerDate",
                Description = "Last Trigger Date",
                Type = BoFieldTypes.db_Date
            });
            list.Add(new UDOTableField
            {
                Name = "LastTriggerTime",
                Description = "Last Trigger Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            });
            list.Add(new UDOTableField
            {
                Name = "LastServiceEndDate",
                Description = "Last Service End Date",
                Type = BoFieldTypes.db_Date
            });
            list.Add(new UDOTableField
            {
                Name = "LastServiceEndTime",
                Description = "Last Service End Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            });
            // PerformEvery holds the count and PerformEveryType its unit. For example, 3 with
            // "Mon" pairs the number 3 with the unit labelled "Months".
            list.Add(new UDOTableField
            {
                Name = "PerformEvery",
                Description = "Perform Every",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            });
            // EditSize 4 fits the longest codes, "Hour" and "Year", at four characters each. A
            // five-letter code such as "Weeks" would need EditSize raised to at least 5.
            list.Add(new UDOTableField
            {
                Name = "PerformEveryType",
                Description = "Perform Every Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    { "Min", "Minutes" },
                    { "Hour", "Hours" },
                    { "Day", "Days" },
                    { "Mon", "Months" },
                    { "Year", "Years" }
                },
                EditSize = 4,
                DefaultValue = "Mon"
            });
            // FreqWarning uses the same count-plus-unit pattern as PerformEvery. FreqWarningType
            // repeats the identical unit list, EditSize and default, so the two lists must be
            // changed together to stay aligned.
            list.Add(new UDOTableField
            {
                Name = "FreqWarning",
                Description = "Frequency Warning",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            });
            list.Add(new UDOTableField
            {
                Name = "FreqWarningType",
                Description = "Frequency Warning Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    { "Min", "Minutes" },
                    { "Hour", "Hours" },
                    { "Day", "Days" },
                    { "Mon", "Months" },
                    { "Year", "Years" }
                },
                EditSize = 4,
                DefaultValue = "Mon"
            });
            // Yes/No flag for meter-driven scheduling, parallel to TimeBased, with the same
            // "Y"/"N" list and "N" default.
            list.Add(new UDOTableField
            {
                Name = "MeterBased",
                Description = "Time Based",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    { "Y", "Yes" },
                    { "N", "No" }
                },
                EditSize = 1,
                DefaultValue = "N"
            });
            // Another Yes/No flag with the same value list, size and "N" default as the other
            // flags.
            list.Add(new UDOTableField
            {
                Name = "Extluding",
                Description = "Extluding",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    { "Y", "Yes" },
                    { "N", "No" }
                },
                EditSize = 1,
                DefaultValue = "N"
            });
            // Meter values use db_Float with subtype st_Measurement, so unlike the integer fields
            // they can carry fractional readings.
            list.Add(new UDOTableField
            {
                Name = "StartingValue",
                Description = "Starting Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            });
            list.Add(new UDOTableField
            {
                Name = "RequiredMeterValue",
                Description = "Required Meter Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            });
            list.Add(new UDOTableField
            {
                Name = "CurrentTriggerValue",
                Description = "Current Trigger Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            });
            list.Add(new UDOTableField
            {
                Name = "LastTriggerValue",
                Description = "Last Trigger Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            });
            // Unlike the float meter values around it, MeterReading is an integer column
            // (db_Numeric, EditSize 11).
            list.Add(new UDOTableField
            {
                Name = "MeterReading",
                Description = "Meter Reading Document",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            });
            list.Add(new UDOTableField
            {
                Name = "LastServiceEndValue",
                Description = "Last Service End Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            });
            // Integer column, like MeterReading, while LastServiceEndValue just above it is a
            // float measurement.
            list.Add(new UDOTableField
            {
                Name = "LastServiceEndMeterReading",
                Description = "Last Service End Meter Reading",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            });
            list.Add(new UDOTableField
            {
                Name = "MeterInterval",
                Description = "Meter Interval",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            });
            list.Add(new UDOTableField
            {
                Name = "MeterWarning",
                Description = "Meter Warning",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            });
            // Alphanumeric column capped at 32 characters, a smaller limit than the 100-character
            // code columns.
            list.Add(new UDOTableField
            {
                Name = "AssignedTo",
                Description = "Assigned To",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 32
            });
            // Integer column (db_Numeric, EditSize 11) alongside the text fields.
            list.Add(new UDOTableField
            {
                Name = "LastMODocEntry",
                Description = "Last Maintenence Order DocEntry",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            });
            // Date-only column; unlike the scheduling dates it has no matching time column.
            list.Add(new UDOTableField
            {
                Name = "DeactivatedDate",
                Description = "Deactivated Date",
                Type = BoFieldTypes.db_Date
            });
            // Yes/No flag defaulting to "N", so a new row starts with the value "N".
            list.Add(new UDOTableField
            {
                Name = "OutOfService",
                Description = "Out of Service",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD =
                {
                    { "Y", "Yes" },
                    { "N", "No" }
                },
                EditSize = 1,
                DefaultValue = "N"
            });
            return list;
        }

        /// <summary>
        /// Returns a fresh empty list, so the table is registered with no key entries.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
