/*
 * Defines the header layout, search columns, permissions and object settings of a master-data
 * user-defined object for maintenance schedules, using the SAP Business One DI API types from
 * SAPbobsCOM. CreateUDOTable collects three lists from private builders: thirty-one header fields,
 * twenty-three find columns and an empty key list. It passes them with the table name and
 * description into one UDOTable, then sets the registration codes, capability flags and a
 * two-level authorization. SetChildTables adds eleven child table class names to the inherited
 * ChildTablesClasses list. ObjectCode, TableName, TableDescription and ArchiveTableName are read
 * here but never assigned in this class body.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    [TableInstall]
    public partial class ScheduleTable : UDOManager
    {
        /// <summary>
        /// Passes the connection to the UDOManager base and keeps no state of its own.
        /// </summary>
        public ScheduleTable(IUIDIConnection connection)
        : base(connection)
        {
        }

        /// <summary>
        /// Returns a new UDOTable on each call. The three builder methods run as constructor
        /// arguments, so every field and find column exists before the registration flags are set
        /// on the result.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Holds the single document-level permission entry, which is handed to the
            // AuthorizationUDO at the end of this method.
            List<DocumentAuthorizationInfo> documents = new List<DocumentAuthorizationInfo>();
            // The permission entry is keyed to this table's name and gated to maintenance users
            // under "DORBEFEN_PMAINT". It is restricted to this object's code, so the permission
            // applies only to schedules. Full, read-only or none is offered, with none as the
            // default choice.
            documents.Add(new DocumentAuthorizationInfo(this.TableName, this.TableDescription, "DORBEFEN_PMAINT", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));

            // The table is created as master data, and the key list from GetHeaderKeys is empty.
            IUDOTable udoTable = new UDOTable(this.GetHeaderColumns(),
                                              this.GetFindColumns(),
                                              this.TableName,
                                              this.TableDescription,
                                              BoUTBTableType.bott_MasterData,
                                              this.GetHeaderKeys());

            // The registered object code and the object name both come from shared members, so
            // changing TableName also changes the registered object name.
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;

            udoTable.ArchiveTableName = ArchiveTableName;
            // Logging, find and delete are enabled. Archive, cancel, close, year transfer and
            // default form generation are disabled.
            udoTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            // Find is enabled, so the columns built by GetFindColumns are the ones offered when
            // searching schedules.
            udoTable.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            // Because this is tNO, the object registration does not generate a default form for
            // schedules.
            udoTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // The top permission node uses the "CT_ProcessForce" key with full, read-only and none
            // options. The documents list, holding the schedule entry built above, becomes its
            // content.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documents);

            return udoTable;
        }

        /// <summary>
        /// Appends the child table names with nameof, so renaming one of those classes updates the
        /// string at compile time. AddRange appends without checking for existing entries, so
        /// calling this twice would add each of the eleven names twice.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new List<string>()
            {
                nameof(ServicedMIsTable),
                nameof(TasksTable),
                nameof(ChecklistsTable),
                nameof(RouteTemplatesTable),
                nameof(RouteTasksTable),
                nameof(RouteChecklistsTable),
                nameof(RouteMaterialsTable),
                nameof(RouteToolsTable),
                nameof(MaterialsTable),
                nameof(ToolsTable),
                nameof(AttachmentsTable)
            });
        }

        /// <summary>
        /// Builds the header fields in a fixed order. Every alpha field gets an explicit edit size.
        /// Each flag field stores one character, limited to the codes given in ValidValuesMD, and
        /// has a default. Date, float and memo fields set no edit size.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> list = new List<IUDOField>();

            // PM type is a single-character code: F, D or V. The edit size of 1 matches the code
            // length, and new records default to F.
            UDOTableField field = new UDOTableField();
            field.SetName("PMType");
            field.SetDescription("PM Type");
            field.SetType(BoFieldTypes.db_Alpha);
            field.ValidValuesMD.Add("F", "Fixed");
            field.ValidValuesMD.Add("D", "Fixed (Duplicate)");
            field.ValidValuesMD.Add("V", "Variable");
            field.SetEditSize(1);
            field.DefaultValue = "F";
            list.Add(field);

            // Class and category code fields in this method use an edit size of 100, while the
            // name fields use 250.
            UDOTableField field2 = new UDOTableField();
            field2.SetName("PMClassCode");
            field2.SetDescription("PM Class Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            list.Add(field2);

            UDOTableField field3 = new UDOTableField();
            field3.SetName("Supervisor");
            field3.SetDescription("Supervisor");
            field3.SetType(BoFieldTypes.db_Alpha);
            // The supervisor is stored as text with a 32-character limit, narrower than the other
            // code fields.
            field3.SetEditSize(32);
            list.Add(field3);

            // The deactivation date is a plain date field with no valid values and no default.
            UDOTableField field4 = new UDOTableField();
            field4.SetName("DeactivatedDate");
            field4.SetDescription("Deactivated Date");
            field4.SetType(BoFieldTypes.db_Date);
            list.Add(field4);

            UDOTableField field5 = new UDOTableField();
            field5.SetName("OutOfService");
            field5.SetDescription("Out of Service");
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.SetEditSize(1);
            field5.ValidValuesMD.Add("Y", "Yes");
            field5.ValidValuesMD.Add("N", "No");
            field5.DefaultValue = "N";
            list.Add(field5);

            // The time-based, meter-based and "Extluding" flags all use the same Y/N pattern with
            // a default of N. A new schedule therefore starts with all three off.
            UDOTableField field6 = new UDOTableField();
            field6.SetName("TimeBased");
            field6.SetDescription("Time Based");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetEditSize(1);
            field6.ValidValuesMD.Add("Y", "Yes");
            field6.ValidValuesMD.Add("N", "No");
            field6.DefaultValue = "N";
            list.Add(field6);

            UDOTableField field7 = new UDOTableField();
            field7.SetName("MeterBased");
            field7.SetDescription("Meter Based");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(1);
            field7.ValidValuesMD.Add("Y", "Yes");
            field7.ValidValuesMD.Add("N", "No");
            field7.DefaultValue = "N";
            list.Add(field7);

            UDOTableField field8 = new UDOTableField();
            field8.SetName("Extluding");
            field8.SetDescription("Extluding");
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.SetEditSize(1);
            field8.ValidValuesMD.Add("Y", "Yes");
            field8.ValidValuesMD.Add("N", "No");
            field8.DefaultValue = "N";
            list.Add(field8);

            // Holds a whole-number count with an edit size of 11. It is read together with the
            // unit code stored in PerformEveryType.
            UDOTableField field9 = new UDOTableField();
            field9.SetName("PerformEvery");
            field9.SetDescription("Perform Every");
            field9.SetType(BoFieldTypes.db_Numeric);
            field9.SetEditSize(11);
            list.Add(field9);

            UDOTableField field10 = new UDOTableField();
            // Unit codes are "Min", "Hour", "Day", "Mon" and "Year". The longest are four
            // characters, which is why the edit size is 4. For example, PerformEvery 3 with
            // PerformEveryType "Mon" gives a count of 3 in the Months unit, and "Mon" is also the
            // default.
            field10.SetName("PerformEveryType");
            field10.SetDescription("Perform Every Type");
            field10.SetType(BoFieldTypes.db_Alpha);
            field10.ValidValuesMD.Add("Min", "Minutes");
            field10.ValidValuesMD.Add("Hour", "Hours");
            field10.ValidValuesMD.Add("Day", "Days");
            field10.ValidValuesMD.Add("Mon", "Months");
            field10.ValidValuesMD.Add("Year", "Years");
            field10.SetEditSize(4);
            field10.DefaultValue = "Mon";
            list.Add(field10);

            // The frequency warning repeats the same count-and-unit pair as PerformEvery, with the
            // same five unit codes, edit size 4 and default "Mon".
            UDOTableField field11 = new UDOTableField();
            field11.SetName("FreqWarning");
            field11.SetDescription("Frequency Warning");
            field11.SetType(BoFieldTypes.db_Numeric);
            field11.SetEditSize(11);
            list.Add(field11);

            UDOTableField field12 = new UDOTableField();
            field12.SetName("FreqWarningType");
            field12.SetDescription("Frequency Warning Type");
            field12.SetType(BoFieldTypes.db_Alpha);
            field12.ValidValuesMD.Add("Min", "Minutes");
            field12.ValidValuesMD.Add("Hour", "Hours");
            field12.ValidValuesMD.Add("Day", "Days");
            field12.ValidValuesMD.Add("Mon", "Months");
            field12.ValidValuesMD.Add("Year", "Years");
            field12.SetEditSize(4);
            field12.DefaultValue = "Mon";
            list.Add(field12);

            // Starting value, meter interval and meter warning are floats with the measurement
            // subtype, so they can hold fractional meter readings. Like the date field, none of
            // them has an edit size.
            UDOTableField field13 = new UDOTableField();
            field13.SetName("StartingValue");
            field13.SetDescription("Starting Value");
            field13.SetType(BoFieldTypes.db_Float);
            field13.SetSubType(BoFldSubTypes.st_Measurement);
            list.Add(field13);

            UDOTableField field14 = new UDOTableField();
            field14.SetName("MeterInterval");
            field14.SetDescription("Meter Interval");
            field14.SetType(BoFieldTypes.db_Float);
            field14.SetSubType(BoFldSubTypes.st_Measurement);
            list.Add(field14);

            UDOTableField field15 = new UDOTableField();
            field15.SetName("MeterWarning");
            field15.SetDescription("Meter Warning");
            field15.SetType(BoFieldTypes.db_Float);
            field15.SetSubType(BoFldSubTypes.st_Measurement);
            list.Add(field15);

            // The meter unit is free text up to 50 characters and has no valid-value list.
            UDOTableField field16 = new UDOTableField();
            field16.SetName("MeterUnit");
            field16.SetDescription("Meter Unit");
            field16.SetType(BoFieldTypes.db_Alpha);
            field16.SetEditSize(50);
            list.Add(field16);

            UDOTableField field17 = new UDOTableField();
            field17.SetName("PMScope");
            field17.SetDescription("PM Scope");
            field17.SetType(BoFieldTypes.db_Alpha);
            // The scope is free text limited to 254 characters. That is the widest alpha field
            // here; anything longer belongs in the Remarks memo.
            field17.SetEditSize(254);
            list.Add(field17);

            UDOTableField field18 = new UDOTableField();
            field18.SetName("MIClassCode");
            field18.SetDescription("MI Class Code");
            field18.SetType(BoFieldTypes.db_Alpha);
            field18.SetEditSize(100);
            list.Add(field18);

            UDOTableField field19 = new UDOTableField();
            field19.SetName("MICategoryCode");
            field19.SetDescription("MI Category Code");
            field19.SetType(BoFieldTypes.db_Alpha);
            field19.SetEditSize(100);
            list.Add(field19);

            UDOTableField field20 = new UDOTableField();
            field20.SetName("MICode");
            field20.SetDescription("MI Code");
            field20.SetType(BoFieldTypes.db_Alpha);
            field20.SetEditSize(100);
            list.Add(field20);

            // Name fields allow 250 characters, compared with 100 for the code fields next to
            // them.
            UDOTableField field21 = new UDOTableField();
            field21.SetName("MIName");
            field21.SetDescription("MI Name");
            field21.SetType(BoFieldTypes.db_Alpha);
            field21.SetEditSize(250);
            list.Add(field21);

            UDOTableField field22 = new UDOTableField();
            field22.SetName("MeterType");
            field22.SetDescription("Meter Type");
            field22.SetType(BoFieldTypes.db_Alpha);
            field22.SetEditSize(100);
            list.Add(field22);

            // The template maintenance order and the MO class and category codes are stored as
            // 100-character text.
            UDOTableField field23 = new UDOTableField();
            field23.SetName("MOTemplate");
            field23.SetDescription("Template Maintenance Order");
            field23.SetType(BoFieldTypes.db_Alpha);
            field23.SetEditSize(100);
            list.Add(field23);

            UDOTableField field24 = new UDOTableField();
            field24.SetName("MOClassCode");
            field24.SetDescription("MO Class Code");
            field24.SetType(BoFieldTypes.db_Alpha);
            field24.SetEditSize(100);
            list.Add(field24);

            UDOTableField field25 = new UDOTableField();
            field25.SetName("MOCategoryCode");
            field25.SetDescription("MO Category Code");
            field25.SetType(BoFieldTypes.db_Alpha);
            field25.SetEditSize(100);
            list.Add(field25);

            // The material list code, name and class follow the same sizes: 100 for codes and 250
            // for the name.
            UDOTableField field26 = new UDOTableField();
            field26.SetName("MaterialListCode");
            field26.SetDescription("Material List Code");
            field26.SetType(BoFieldTypes.db_Alpha);
            field26.SetEditSize(100);
            list.Add(field26);

            UDOTableField field27 = new UDOTableField();
            field27.SetName("MaterialListName");
            field27.SetDescription("Material List Name");
            field27.SetType(BoFieldTypes.db_Alpha);
            field27.SetEditSize(250);
            list.Add(field27);

            UDOTableField field28 = new UDOTableField();
            field28.SetName("MaterialListClass");
            field28.SetDescription("Material List Class");
            field28.SetType(BoFieldTypes.db_Alpha);
            field28.SetEditSize(100);
            list.Add(field28);

            // Manual trigger and skip-rules are two more Y/N flags with a default of N, so time
            // and meter rules are not skipped unless this is set.
            UDOTableField field29 = new UDOTableField();
            field29.SetName("ManualTrigger");
            field29.SetDescription("Manual Trigger");
            field29.SetType(BoFieldTypes.db_Alpha);
            field29.SetEditSize(1);
            field29.ValidValuesMD.Add("Y", "Yes");
            field29.ValidValuesMD.Add("N", "No");
            field29.DefaultValue = "N";
            list.Add(field29);

            UDOTableField field30 = new UDOTableField();
            field30.SetName("SkipRules");
            field30.SetDescription("Skip Time and Meter Rules");
            field30.SetType(BoFieldTypes.db_Alpha);
            field30.SetEditSize(1);
            field30.ValidValuesMD.Add("Y", "Yes");
            field30.ValidValuesMD.Add("N", "No");
            field30.DefaultValue = "N";
            list.Add(field30);

            // Remarks uses the memo type with no subtype, so it carries no edit size like the
            // alpha fields.
            UDOTableField field31 = new UDOTableField();
            field31.SetName("Remarks");
            field31.SetDescription("Remarks");
            field31.SetType(BoFieldTypes.db_Memo);
            field31.SetSubType(BoFldSubTypes.st_None);
            list.Add(field31);

            return list;
        }

        /// <summary>
        /// Builds the columns shown when searching. User fields are referenced by their alias with
        /// a "U_" prefix, so each alias must match a name set in GetHeaderColumns. A header field
        /// renamed there needs the same change here. Not every header field is searchable; the
        /// meter values, names, material list fields, the two trigger flags and Remarks have no
        /// column here.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> list = new List<IUDOFindColumn>();

            // "Code" has no "U_" prefix because it is a column of the table itself, not one of the
            // user fields declared above.
            UDOFindColumn field1 = new UDOFindColumn();
            field1.SetColumnAlias("Code");
            field1.SetColumnDescription("Schedule Code");
            list.Add(field1);

            UDOFindColumn field2 = new UDOFindColumn();
            field2.SetColumnAlias("U_PMType");
            field2.SetColumnDescription("PMType");
            list.Add(field2);

            UDOFindColumn field3 = new UDOFindColumn();
            field3.SetColumnAlias("U_PMClassCode");
            field3.SetColumnDescription("PM Class");
            list.Add(field3);

            UDOFindColumn field4 = new UDOFindColumn();
            field4.SetColumnAlias("U_Supervisor");
            field4.SetColumnDescription("Supervisor");
            list.Add(field4);

            UDOFindColumn field5 = new UDOFindColumn();
            field5.SetColumnAlias("U_DeactivatedDate");
            field5.SetColumnDescription("Deactivated Date");
            list.Add(field5);

            UDOFindColumn field6 = new UDOFindColumn();
            field6.SetColumnAlias("U_OutOfService");
            field6.SetColumnDescription("Out of Service");
            list.Add(field6);

            UDOFindColumn field7 = new UDOFindColumn();
            field7.SetColumnAlias("U_TimeBased");
            field7.SetColumnDescription("Time Based");
            list.Add(field7);

            UDOFindColumn field8 = new UDOFindColumn();
            field8.SetColumnAlias("U_MeterBased");
            field8.SetColumnDescription("Meter Based");
            list.Add(field8);

            UDOFindColumn field9 = new UDOFindColumn();
            field9.SetColumnAlias("U_Extluding");
            field9.SetColumnDescription("Extluding");
            list.Add(field9);

            // "CreateDate" is also a built-in column without the prefix. It is the only search
            // column that has no matching header field.
            UDOFindColumn field10 = new UDOFindColumn();
            field10.SetColumnAlias("CreateDate");
            field10.SetColumnDescription("Create Date");
            list.Add(field10);

            UDOFindColumn field11 = new UDOFindColumn();
            field11.SetColumnAlias("U_PerformEvery");
            field11.SetColumnDescription("Perform Every");
            list.Add(field11);

            UDOFindColumn field12 = new UDOFindColumn();
            field12.SetColumnAlias("U_PerformEveryType");
            field12.SetColumnDescription("Perform Every Type");
            list.Add(field12);

            UDOFindColumn field13 = new UDOFindColumn();
            field13.SetColumnAlias("U_FreqWarning");
            field13.SetColumnDescription("FreqWarning");
            list.Add(field13);

            UDOFindColumn field14 = new UDOFindColumn();
            field14.SetColumnAlias("U_FreqWarningType");
            field14.SetColumnDescription("FreqWarning Type");
            list.Add(field14);

            UDOFindColumn field15 = new UDOFindColumn();
            field15.SetColumnAlias("U_MeterUnit");
            field15.SetColumnDescription("Meter Unit");
            list.Add(field15);

            UDOFindColumn field16 = new UDOFindColumn();
            field16.SetColumnAlias("U_PMScope");
            field16.SetColumnDescription("PM Scope");
            list.Add(field16);

            UDOFindColumn field17 = new UDOFindColumn();
            field17.SetColumnAlias("U_MIClassCode");
            field17.SetColumnDescription("MI Class Code");
            list.Add(field17);

            UDOFindColumn field18 = new UDOFindColumn();
            field18.SetColumnAlias("U_MICategoryCode");
            field18.SetColumnDescription("MI Category Code");
            list.Add(field18);

            UDOFindColumn field19 = new UDOFindColumn();
            field19.SetColumnAlias("U_MICode");
            field19.SetColumnDescription("MI Code");
            list.Add(field19);

            UDOFindColumn field20 = new UDOFindColumn();
            field20.SetColumnAlias("U_MeterType");
            field20.SetColumnDescription("Meter Type");
            list.Add(field20);

            UDOFindColumn field21 = new UDOFindColumn();
            field21.SetColumnAlias("U_MOTemplate");
            field21.SetColumnDescription("MO Template");
            list.Add(field21);

            UDOFindColumn field22 = new UDOFindColumn();
            field22.SetColumnAlias("U_MOClassCode");
            field22.SetColumnDescription("MO Class Code");
            list.Add(field22);

            UDOFindColumn field23 = new UDOFindColumn();
            field23.SetColumnAlias("U_MOCategoryCode");
            field23.SetColumnDescription("MO Category Code");
            list.Add(field23);

            return list;
        }

        /// <summary>
        /// Returns a new, empty list on each call, so the schedule header declares no keys.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            List<IUDOTableKey> list = new List<IUDOTableKey>();

            return list;
        }
    }
}
