/*
 * Defines the schema of a lines-type user table for template rows. Each row names a template MO
 * code, its job scope and type, MI and problem classification codes, relation flags, duration,
 * hours per day, priority, class and category codes, and a parent MO. CreateUDOTable assembles the
 * table from the field list and an empty key list. It then sets registration data and capability
 * flags that match the other maintenance order template tables, apart from its own archive table
 * name. The table declares no child tables. The three Y/N flags and MOType restrict input through
 * valid values with defaults.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    [TableInstall(2)]
    public partial class TemplatesTable : UDOManager
    {
        public TemplatesTable(IUIDIConnection connection)
            :base(connection)
        {

        }

        /// <summary>
        /// Creates the table definition. CreateFieldsForTable must run first, because the UDOTable
        /// constructor needs the complete field list and the key list up front, together with the
        /// inherited TableName and TableDescription.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();

            // The master-data-lines type makes these rows child lines of a master-data object.
            IUDOTable res = new UDOTable(fields, this.TableName, this.TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());

            res.RegisteredUDOName = this.TableName;
            res.RegisteredUDOCode = this.ObjectCode;
            // Logging and delete are on. Find, archive, cancel, close, year transfer and the
            // default form are off, the same as in the materials and attachments tables.
            res.CanLog = BoYesNoEnum.tYES;
            res.CanFind = BoYesNoEnum.tNO;
            res.CanArchive = BoYesNoEnum.tNO;
            res.CanCancel = BoYesNoEnum.tNO;
            res.CanDelete = BoYesNoEnum.tYES;
            res.CanClose = BoYesNoEnum.tNO;
            res.CanCreateDefaultForm = BoYesNoEnum.tNO;
            res.CanYearTransfer = BoYesNoEnum.tNO;
            res.ArchiveTableName = "DORBEFEN_AMOT6";

            return res;
        }

        /// <summary>
        /// Intentionally empty; this lines table has no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {

        }
        /// <summary>
        /// Returns twenty field definitions in insertion order, starting with Sequence and ending
        /// with ParentMO.
        /// </summary>
        List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fld_collection = new List<IUDOField>();

            UDOTableField field;
               
            field = new UDOTableField();
            field.SetName("Sequence");
            field.SetDescription("Sequence");
            // Sequence is numeric with no explicit edit size, unlike Duration and HoursPerDay,
            // which set a width of 11.
            field.SetType(BoFieldTypes.db_Numeric);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("TemplateCode");
            field.SetDescription("Template MO Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("JobScope");
            field.SetDescription("Job Scope");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(200);
            fld_collection.Add(field);
            
            // MOType allows six two-letter codes. Its edit size of 2 matches their length, and the
            // default MR is one of them. For example, storing "BR" selects the Breakdown entry,
            // while a value outside the list is not among the defined valid values.
            field = new UDOTableField();
            field.SetName("MOType");
            field.SetDescription("MO Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.ValidValuesMD.Add("MR", "Maintenance Request");
            field.ValidValuesMD.Add("SR", "Setup Request");
            field.ValidValuesMD.Add("CR", "Change Over Request");
            field.ValidValuesMD.Add("NR", "Manual Request");
            field.ValidValuesMD.Add("BR", "Breakdown");
            field.ValidValuesMD.Add("PR", "PM Request");
            field.SetEditSize(2);
            field.DefaultValue = "MR";
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MICode");
            field.SetDescription("MI Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MIName");
            field.SetDescription("MI Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(250);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("ProblemCode");
            field.SetDescription("Problem Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MIClassCode");
            field.SetDescription("MI Class Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MICategoryCode");
            field.SetDescription("MI Category Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("Description");
            field.SetDescription("Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(200);
            fld_collection.Add(field);
            
            // MIExclude, Dependent and HasAdvRelation share one pattern: an edit size of 1, valid
            // values Y and N, and a default of N, so a new row starts with each flag off.
            field = new UDOTableField();
            field.SetName("MIExclude");
            field.SetDescription("MI Exclude");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.DefaultValue = "N";
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("Dependent");
            field.SetDescription("Dependent");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.DefaultValue = "N";
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("HasAdvRelation");
            field.SetDescription("Has Advanced Relation");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.ValidValuesMD.Add("Y", "Yes");
            field.ValidValuesMD.Add("N", "No");
            field.DefaultValue = "N";
            fld_collection.Add(field);
            
            // AdvRelationType is free text of up to 100 characters with no valid-value list, and
            // this schema does not tie it to HasAdvRelation.
            field = new UDOTableField();
            field.SetName("AdvRelationType");
            field.SetDescription("Advanced Relation Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            // Duration and HoursPerDay are integer numeric fields 11 digits wide, so they cannot
            // hold fractional values.
            field = new UDOTableField();
            field.SetName("Duration");
            field.SetDescription("MO Duration");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("HoursPerDay");
            field.SetDescription("Hours Per Day");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MOPriority");
            field.SetDescription("MO Priority");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MOClassCode");
            field.SetDescription("MO Class Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            field = new UDOTableField();
            field.SetName("MOCategoryCode");
            field.SetDescription("MO Category Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            
            // ParentMO stores a reference code as free text of up to 100 characters; no key or
            // constraint links it to another row here.
            field = new UDOTableField();
            field.SetName("ParentMO");
            field.SetDescription("Parent MO");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            fld_collection.Add(field);
            return fld_collection;
        }

        /// <summary>
        /// Returns a new empty list on each call, so the table gets no user-defined keys.
        /// </summary>
        List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
