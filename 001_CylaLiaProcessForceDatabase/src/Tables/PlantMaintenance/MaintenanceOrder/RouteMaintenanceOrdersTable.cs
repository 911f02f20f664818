/*
 * Declares the schema of a document-lines user-defined object whose rows describe maintenance
 * orders. CreateUDOTable is the entry point: it pulls the field list from CreateFieldsForTable and
 * the key list from CreateKeysCollection, then wraps both in a UDOTable of type
 * bott_DocumentLines. It registers that table under the TableName and ObjectCode members and sets
 * the object's capability flags. SetChildTables adds nothing, so this object declares no child
 * tables of its own. Every call builds new field and key lists, so no state is shared between
 * calls.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class RouteMaintenanceOrdersTable:UDOManager
    {
        /// <summary>
        /// Only hands the connection to the UDOManager base constructor; this class keeps no fields
        /// of its own.
        /// </summary>
        public RouteMaintenanceOrdersTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the table definition in two steps: first the field list, then the UDOTable with
        /// the flags applied through its object initializer. Logging and deletion are switched on.
        /// Find, archive, cancel, close, default form creation and year transfer are all switched
        /// off.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();           

            // RegisteredUDOName reuses TableName, so the registered object and its table share one
            // name. The keys argument is always the empty list from CreateKeysCollection.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tNO,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,                
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AMTR8",
            };

            return table;
        }

        /// <summary>
        /// Left empty on purpose of the shown code's effect: this object registers no child tables
        /// below its lines table.
        /// </summary>
        protected override void SetChildTables()
        {
            
        }

        /// <summary>
        /// Returns a new list on each call, and the fields appear in the order they are added here.
        /// Field names carry no prefix. Alpha fields set EditSize to their maximum length; the Y/N
        /// flags all use EditSize 1 with default "N".
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> ret = new List<IUDOField>();

            // Numeric field with no EditSize set, so it keeps whatever size UDOTableField assigns
            // when none is given.
            UDOTableField feldnumber = new UDOTableField()
            {
                Name = "Sequence",
                Description = "Sequence",
                Type = BoFieldTypes.db_Numeric,
                
            };
            ret.Add(feldnumber);

            // The variable name does not match the field: this defines "Code", labelled as the
            // template MO code, with up to 100 characters.
            UDOTableField numberinseries = new UDOTableField()
            {
                Name = "Code",
                Description = "Template MO Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(numberinseries);

            UDOTableField mi = new UDOTableField()
            {
                Name = "MICode",
                Description = "MI Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(mi);

            UDOTableField miname = new UDOTableField()
            {
                Name = "MIName",
                Description = "MI Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize=250,
            };
            ret.Add(miname);

            UDOTableField problem = new UDOTableField()
            {
                Name = "ProblemCode",
                Description = "Problem Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(problem);

            UDOTableField miclass = new UDOTableField()
            {
                Name = "MIClassCode",
                Description = "MI Class Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(miclass);

            UDOTableField micategory = new UDOTableField()
            {
                Name = "MICategoryCode",
                Description = "MI Category Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(micategory);

            // Flag field limited to the valid values "Y" and "N". EditSize 1 is exactly the length
            // of either code, and new rows start as "N".
            UDOTableField merecord = new UDOTableField()
            {
                Name = "MI",
                Description = "MI",
                Type = BoFieldTypes.db_Alpha,
                EditSize=1,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                DefaultValue="N"
            };
            ret.Add(merecord);

            // Text reference of up to 50 characters. It has no valid-value list, so any string
            // that fits the size is accepted.
            UDOTableField modoc = new UDOTableField()
            {
                Name = "MODoc",
                Description = "MO Document",
                Type = BoFieldTypes.db_Alpha,
                EditSize=50,                
            };
            ret.Add(modoc);

            UDOTableField miexclude = new UDOTableField()
            {
                Name = "MIExclude",
                Description = "MI Exclude",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                EditSize=1,
                DefaultValue="N"
            };
            ret.Add(miexclude);

            UDOTableField modependent = new UDOTableField()
            {
                Name = "MODependent",
                Description = "MO Dependent",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                EditSize=1,
                DefaultValue="N"
            };
            ret.Add(modependent);

            UDOTableField jobscope = new UDOTableField()
            {
                Name = "JobScope",
                Description = "Job Scope",
                Type = BoFieldTypes.db_Alpha,
                EditSize=200,
            };
            ret.Add(jobscope);

            // Six two-letter codes are allowed: MR, SR, CR, NR, BR and PR. EditSize 2 fits each
            // code exactly, and a row without a value takes "MR".
            UDOTableField motype = new UDOTableField()
            {
                Name = "MOType",
                Description = "MO Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { { "MR", "Maintenance Request" }, { "SR", "Setup Request" }, { "CR", "Change Over Request" }, { "NR", "Manual Request" }, { "BR", "Breakdown" }, { "PR", "PM Request" } },
                EditSize=2,
                DefaultValue="MR"
            };
            ret.Add(motype);

            UDOTableField hasadvrelation = new UDOTableField()
            {
                Name = "HasAdvRelation",
                Description = "Has Advanced Relation",
                Type = BoFieldTypes.db_Alpha,
                EditSize=1,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                DefaultValue="N"
            };
            ret.Add(hasadvrelation);

            // AdvRelationType is free text of up to 100 characters and is not tied to the
            // HasAdvRelation flag defined above it.
            UDOTableField advrelationtype = new UDOTableField()
            {
                Name = "AdvRelationType",
                Description = "Advanced Relation Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(advrelationtype);

            UDOTableField mo = new UDOTableField()
            {
                Name = "MOPriority",
                Description = "MO Priority",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(mo);

            UDOTableField moclass = new UDOTableField()
            {
                Name = "MOClassCode",
                Description = "MO Class Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(moclass);

            UDOTableField mocategory = new UDOTableField()
            {
                Name = "MOCategoryCode",
                Description = "MO Category Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(mocategory);

            // Duration and HoursPerDay are both numeric with EditSize 11 and no subtype, so they
            // hold whole numbers only.
            UDOTableField moduration = new UDOTableField()
            {
                Name = "Duration",
                Description = "MO Duration",
                Type = BoFieldTypes.db_Numeric,
                EditSize=11,
            };
            ret.Add(moduration);

            UDOTableField perdayhours = new UDOTableField()
            {
                Name = "HoursPerDay",
                Description = "Hours Per Day",
                Type = BoFieldTypes.db_Numeric,
                EditSize=11,
            };
            ret.Add(perdayhours);
            
            // Although the name suggests a quantity, Remaining is stored as alpha text of up to 32
            // characters, not as a number.
            UDOTableField remaining = new UDOTableField()
            {
                Name = "Remaining",
                Description = "Remaining",
                Type = BoFieldTypes.db_Alpha,
                EditSize=32,
            };
            ret.Add(remaining);

            UDOTableField warranty = new UDOTableField()
            {
                Name = "Warranty",
                Description = "Warranty",
                Type = BoFieldTypes.db_Alpha,
                EditSize=1,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                DefaultValue="N"
            };
            ret.Add(warranty);

            UDOTableField complete = new UDOTableField()
            {
                Name = "Complete",
                Description = "Complete",
                Type = BoFieldTypes.db_Alpha,
                EditSize=1,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                DefaultValue="N"
            };
            ret.Add(complete);

            // Date and time are kept in separate fields. StartDate is a plain db_Date, while
            // StartTime is also db_Date but with the st_Time subtype; EndDate and EndTime follow
            // the same pattern.
            UDOTableField startdate = new UDOTableField()
            {
                Name = "StartDate",
                Description = "Start Date",
                Type = BoFieldTypes.db_Date,                
            };
            ret.Add(startdate);

            UDOTableField starttime = new UDOTableField()
            {
                Name = "StartTime",
                Description = "Start Time",
                Type= BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time,
            };
            ret.Add(starttime);

            UDOTableField enddate = new UDOTableField()
            {
                Name = "EndDate",
                Description = "End Date",
                Type = BoFieldTypes.db_Date,
            };
            ret.Add(enddate);

            UDOTableField endtime = new UDOTableField()
            {
                Name = "EndTime",
                Description = "End Time",
                Type= BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time,
            };
            ret.Add(endtime);

            // Float field with the percentage subtype, so values are stored as decimals rather
            // than whole numbers.
            UDOTableField percent = new UDOTableField()
            {
                Name = "Percent",
                Description = "Percent",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Percentage,                
            };
            ret.Add(percent);

            // Dependent is a Y/N flag, unlike the MODependent flag above and the Dependence text
            // field that follows.
            UDOTableField duy = new UDOTableField()
            {
                Name = "Dependent",
                Description = "Dependent",
                Type = BoFieldTypes.db_Alpha,
                EditSize=1,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                DefaultValue="N"
            };
            ret.Add(duy);

            UDOTableField survey = new UDOTableField()
            {
                Name = "Source",
                Description = "Source",
                Type = BoFieldTypes.db_Alpha,
                EditSize=50,
            };
            ret.Add(survey);

            // Dependence and Branch are plain 50-character text fields that use the variable names
            // launch and launchdate, which do not match their content.
            UDOTableField launch = new UDOTableField()
            {
                Name = "Dependence",
                Description = "Dependence",
                Type = BoFieldTypes.db_Alpha,
                EditSize=50,
                
            };
            ret.Add(launch);

            UDOTableField launchdate = new UDOTableField()
            {
                Name = "Branch",
                Description = "Branch",
                Type = BoFieldTypes.db_Alpha,
                EditSize=50,
            };
            ret.Add(launchdate);

            UDOTableField post = new UDOTableField()
            {
                Name = "MO",
                Description = "MO",
                Type= BoFieldTypes.db_Alpha,
                EditSize=100,                
            };
            ret.Add(post);

            // Print is the last Y/N flag and the last field added, so it ends the field order.
            UDOTableField print = new UDOTableField()
            {
                Name = "Print",
                Description = "Print",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                EditSize=1,
                DefaultValue="N"
            };
            ret.Add(print);

            return ret;
        }
        /// <summary>
        /// Always returns a new empty list, so the table is created with no user-defined keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection() 
        {
            List<IUDOTableKey> keysCollection = new List<IUDOTableKey>();

            
            return keysCollection;
        }

        

    }
}
