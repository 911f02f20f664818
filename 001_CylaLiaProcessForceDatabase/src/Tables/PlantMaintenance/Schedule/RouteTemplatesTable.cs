/*
 * Declares the route templates table, a master-data-lines user table registered as a UDO. Its rows
 * carry a sequence, a template code, job scope, MI code and description, three Y/N flags, a
 * relation type, a duration, hours per day, a priority and a parent MO. It follows the same path
 * as the other route tables: overrides of UDOManager hooks build the field list and wrap it with
 * an empty key list in a UDOTable. Only logging and deletion are enabled, and no child tables are
 * set.
 */
namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using SAPbobsCOM;

    [TableInstall(2)]
    public partial class RouteTemplatesTable : UDOManager
    {
        /// <summary>
        /// Passes the connection through to UDOManager and adds nothing else.
        /// </summary>
        public RouteTemplatesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.CreateFieldsForTable();
            // Uses the inherited TableName and TableDescription with the master-data-lines type,
            // so these rows are lines beneath a master record.
            var table = new UDOTable(
                fields,
                this.TableName,
                this.TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                this.CreateKeysCollection());
            // Registration reuses the table name as the UDO name and takes the code from the
            // inherited ObjectCode.
            table.RegisteredUDOName = this.TableName;
            table.RegisteredUDOCode = this.ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // A fixed archive table name, one of four distinct names used across the route tables.
            table.ArchiveTableName = "DORBEFEN_APMS4";

            return table;
        }

        /// <summary>
        /// No child tables are attached.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Adds thirteen fields in order. Duration and HoursPerDay get edit size 11, while Sequence
        /// is numeric with no edit size.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // Sequence is numeric and has no edit size set, unlike the two numeric duration fields
            // further down.
            var sequence = new UDOTableField();
            sequence.SetName("Sequence");
            sequence.SetDescription("Sequence");
            sequence.SetType(BoFieldTypes.db_Numeric);
            fields.Add(sequence);

            var templateCode = new UDOTableField();
            templateCode.SetName("TemplateCode");
            templateCode.SetDescription("Template MO Code");
            templateCode.SetType(BoFieldTypes.db_Alpha);
            templateCode.SetEditSize(100);
            fields.Add(templateCode);

            var jobScope = new UDOTableField();
            jobScope.SetName("JobScope");
            jobScope.SetDescription("Job Scope");
            jobScope.SetType(BoFieldTypes.db_Alpha);
            jobScope.SetEditSize(200);
            fields.Add(jobScope);

            var miCode = new UDOTableField();
            miCode.SetName("MICode");
            miCode.SetDescription("MI Code");
            miCode.SetType(BoFieldTypes.db_Alpha);
            miCode.SetEditSize(100);
            fields.Add(miCode);

            var description = new UDOTableField();
            description.SetName("Description");
            description.SetDescription("Description");
            description.SetType(BoFieldTypes.db_Alpha);
            description.SetEditSize(200);
            fields.Add(description);

            // MIExclude is a one-character flag whose valid values are Y or N, shown as Yes and
            // No, and new rows default to N. Dependent and HasAdvRelation below follow the same
            // pattern.
            var miExclude = new UDOTableField();
            miExclude.SetName("MIExclude");
            miExclude.SetDescription("MI Exclude");
            miExclude.SetType(BoFieldTypes.db_Alpha);
            miExclude.SetEditSize(1);
            miExclude.ValidValuesMD.Add("Y", "Yes");
            miExclude.ValidValuesMD.Add("N", "No");
            miExclude.DefaultValue = "N";
            fields.Add(miExclude);

            var dependent = new UDOTableField();
            dependent.SetName("Dependent");
            dependent.SetDescription("Dependent");
            dependent.SetType(BoFieldTypes.db_Alpha);
            dependent.SetEditSize(1);
            dependent.ValidValuesMD.Add("Y", "Yes");
            dependent.ValidValuesMD.Add("N", "No");
            dependent.DefaultValue = "N";
            fields.Add(dependent);

            var hasAdvRelation = new UDOTableField();
            hasAdvRelation.SetName("HasAdvRelation");
            hasAdvRelation.SetDescription("Has Advanced Relation");
            hasAdvRelation.SetType(BoFieldTypes.db_Alpha);
            hasAdvRelation.SetEditSize(1);
            hasAdvRelation.ValidValuesMD.Add("Y", "Yes");
            hasAdvRelation.ValidValuesMD.Add("N", "No");
            hasAdvRelation.DefaultValue = "N";
            fields.Add(hasAdvRelation);

            // AdvRelationType is free text of up to 100 characters with no valid-values list, and
            // nothing here ties it to the HasAdvRelation flag.
            var advRelationType = new UDOTableField();
            advRelationType.SetName("AdvRelationType");
            advRelationType.SetDescription("Advanced Relation Type");
            advRelationType.SetType(BoFieldTypes.db_Alpha);
            advRelationType.SetEditSize(100);
            fields.Add(advRelationType);

            // Duration and HoursPerDay are numeric with edit size 11, so they hold whole numbers
            // rather than decimals.
            var duration = new UDOTableField();
            duration.SetName("Duration");
            duration.SetDescription("MO Duration");
            duration.SetType(BoFieldTypes.db_Numeric);
            duration.SetEditSize(11);
            fields.Add(duration);

            var hoursPerDay = new UDOTableField();
            hoursPerDay.SetName("HoursPerDay");
            hoursPerDay.SetDescription("Hours Per Day");
            hoursPerDay.SetType(BoFieldTypes.db_Numeric);
            hoursPerDay.SetEditSize(11);
            fields.Add(hoursPerDay);

            // MOPriority and ParentMO are plain text of up to 100 characters, not numeric codes.
            var moPriority = new UDOTableField();
            moPriority.SetName("MOPriority");
            moPriority.SetDescription("MO Priority");
            moPriority.SetType(BoFieldTypes.db_Alpha);
            moPriority.SetEditSize(100);
            fields.Add(moPriority);

            var parentMO = new UDOTableField();
            parentMO.SetName("ParentMO");
            parentMO.SetDescription("Parent MO");
            parentMO.SetType(BoFieldTypes.db_Alpha);
            parentMO.SetEditSize(100);
            fields.Add(parentMO);

            return fields;
        }

        /// <summary>
        /// Returns an empty list, so no user keys are defined.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
