/*
 * Registers a master-data user-defined object for maintenance order templates with the install
 * framework: its header fields, searchable columns, authorization entry, report layout and the
 * behaviour flags the object allows. CreateUDOTable builds a UDOTable from three private helpers
 * that return the header fields, find columns and keys, and SetChildTables names the child table
 * classes that hang off the header. Class members TableName, TableDescription, ObjectCode and
 * ArchiveTableName are reused in several places, so the registration, the authorization entry and
 * the report type all carry the same identifiers.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
	[TableInstall]
	public partial class MaintenanceOrderTemplateTable : UDOManager
	{
		/// <summary>
		/// Keeps no state of its own and only hands the connection to UDOManager.
		/// </summary>
		public MaintenanceOrderTemplateTable(IUIDIConnection connection) : base(connection) { }

		/// <summary>
		/// Assembles the complete object definition in one pass; the three helpers are called while
		/// the UDOTable constructor arguments are evaluated, so each call returns fresh lists.
		/// </summary>
		protected override IUDOTable CreateUDOTable()
		{
			var documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
			// The single document-level authorization entry is keyed by "DORBEFEN_PMAINT" and
			// scoped to ObjectCode. It is then nested under the "CT_ProcessForce" parent
			// authorization set on the table below.
			documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMAINT", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

			var documentLayoutInfos = new List<DocumentLayoutInfo>();
			// Only one English layout is registered, and the report file is given as a relative
			// path with a backslash separator.
			documentLayoutInfos.Add(new DocumentLayoutInfo(TableDescription, "UI\\Reports\\PF_MaintenanceOrderTemplate_EN.rpt", true, BoLanguages.ln_English));

			// Enables logging, find and delete, and turns off archive, cancel, close, the
			// generated default form and year transfer.
			var udoTable = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys())
			{
				RegisteredUDOCode = ObjectCode,
				RegisteredUDOName = TableName,
				ArchiveTableName = ArchiveTableName,
				ReportType = new ReportTypeUDO("MaintenanceOrderTemplateType", "", ObjectCode, documentLayoutInfos),
				CanLog = BoYesNoEnum.tYES,
				CanFind = BoYesNoEnum.tYES,
				CanArchive = BoYesNoEnum.tNO,
				CanCancel = BoYesNoEnum.tNO,
				CanDelete = BoYesNoEnum.tYES,
				CanClose = BoYesNoEnum.tNO,
				CanCreateDefaultForm = BoYesNoEnum.tNO,
				CanYearTransfer = BoYesNoEnum.tNO,
				Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfos)
			};

			return udoTable;
		}

		protected override void SetChildTables()
		{
			// Child tables are added as string class names rather than type references, so the
			// compiler cannot check them against the classes they name.
			ChildTablesClasses.AddRange(new[] {
			  "TasksTable",
			  "ChecklistTable",
			  "MaterialsTable",
			  "ToolsTable",
			  "AttachmentsTable",
			  "TemplatesTable",
			  "RouteTasksTable",
			  "RouteChecklistTable",
			  "RouteMaterialsTable",
			  "RouteToolsTable"
			});
		}

		/// <summary>
		/// Names here carry no "U_" prefix; SAP Business One adds that prefix to user fields, which
		/// is why GetFindColumns refers to the same fields as "U_" aliases.
		/// </summary>
		private List<IUDOField> GetHeaderColumns()
		{
			var columns = new List<IUDOField>();
				columns.Add(new UDOTableField
				{
					 name = "ProblemCode",
					 description = "Problem Code",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MIClassCode",
					 description = "MI Class Code",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MICategoryCode",
					 description = "MI Category Code",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MICode",
					 description = "MI Code",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MIName",
					 description = "MI Name",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 250
				});
				// Yes/No flags are stored as a single character limited to "Y" or "N", with "N" as
				// the default when no value is given.
				columns.Add(new UDOTableField
				{
					 name = "MIDefaultsMO",
					 description = "MI's Defaults MO",
					 type = BoFieldTypes.db_Alpha,
					 valuesValidValues={ {"Y","Yes"},{"N","No"}},
					 editsize = 1,
					 defaultValue="N"
				});
				columns.Add(new UDOTableField
				{
					 name = "MIExclude",
					 description = "MI Exclude",
					 type = BoFieldTypes.db_Alpha,
					 valuesValidValues={ {"Y","Yes"},{"N","No"}},
					 editsize = 1,
					 defaultValue="N"
				});
				columns.Add(new UDOTableField
				{
					 name = "JobScope",
					 description = "Job Scope",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 250
				});
				columns.Add(new UDOTableField
				{
					 name = "MOClassCode",
					 description = "MO Class Code",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MOCategoryCode",
					 description = "MO Category Code",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MODependent",
					 description = "MO Dependent",
					 type = BoFieldTypes.db_Alpha,
					 valuesValidValues={ {"Y","Yes"},{"N","No"}},
					 editsize = 1,
					 defaultValue="N"
				});
				// The edit size of 2 exactly fits the two-letter codes, for example "BR" for
				// Breakdown; a new record starts as "MR".
				columns.Add(new UDOTableField
				{
					 name = "MOType",
					 description = "MO Type",
					 type = BoFieldTypes.db_Alpha,
					 valuesValidValues={ {"MR","Maintenance Request"},{"SR","Setup Request"},{"CR","Change Over Request"},{"NR","Manual Request"},{"BR","Breakdown"},{"PR","PM Request"}},
					 editsize = 2,
					 defaultValue="MR"
				});
				// Numeric fields use an edit size of 11, the same for Duration and HoursPerDay.
				columns.Add(new UDOTableField
				{
					 name = "Duration",
					 description = "MO Duration",
					 type = BoFieldTypes.db_Numeric,
					 editsize = 11
				});
				columns.Add(new UDOTableField
				{
					 name = "HoursPerDay",
					 description = "Hours Per Day",
					 type = BoFieldTypes.db_Numeric,
					 editsize = 11
				});
				// A template starts with status "WR" (Work Request); every allowed code is two
				// letters, to fit the edit size of 2.
				columns.Add(new UDOTableField
				{
					 name = "MOStatus",
					 description = "MO Status",
					 type = BoFieldTypes.db_Alpha,
					 valuesValidValues={ {"WR","Work Request"},{"NS","Not Scheduled"},{"SC","Scheduled"},{"RL","Released"},{"ST","Started"},{"ON","On Hold"},{"FN","Finished"},{"CL","Closed"},{"CN","Cancelled"}},
					 editsize = 2,
					 defaultValue="WR"
				});
				columns.Add(new UDOTableField
				{
					 name = "MOPriority",
					 description = "MO Priority",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MaterialListCode",
					 description = "Material List Code",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				columns.Add(new UDOTableField
				{
					 name = "MaterialListName",
					 description = "Material List Name",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 250
				});
				columns.Add(new UDOTableField
				{
					 name = "MaterialListClass",
					 description = "Material List Class",
					 type = BoFieldTypes.db_Alpha,
					 editsize = 100
				});
				// Memo fields take no edit size here, unlike every alpha field above, so the
				// length of the remarks text is not capped by this definition.
				columns.Add(new UDOTableField
				{
					 name = "Remarks",
					 description = "Remarks",
					 type = BoFieldTypes.db_Memo,
					 subtype = BoFldSubTypes.st_None
				});
			return columns;
		}

		/// <summary>
		/// Of the 20 header fields, 14 are searchable, plus the built-in Code. HoursPerDay,
		/// MOStatus, the three MaterialList fields and Remarks do not appear in the find dialog.
		/// </summary>
		private List<IUDOFindColumn> GetFindColumns()
		{
			var findColumns = new List<IUDOFindColumn>();
				// "Code" is the built-in master-data key column, so it is referenced without the
				// "U_" prefix used for the user fields below.
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "Code",
					ColumnDescription = "Trade Code"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_ProblemCode",
					ColumnDescription = "Problem Code"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MIClassCode",
					ColumnDescription = "MI Class Code"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MICategoryCode",
					ColumnDescription = "MI Category Code"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MICode",
					ColumnDescription = "MI Code"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MIName",
					ColumnDescription = "MI Name"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MIDefaultsMO",
					ColumnDescription = "MI's Defaults MO"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MIExclude",
					ColumnDescription = "MI Exclude"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_JobScope",
					ColumnDescription = "Job Scope"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MOClassCode",
					ColumnDescription = "MO Class Code"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MOCategoryCode",
					ColumnDescription = "MO Category Code"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MODependent",
					ColumnDescription = "MO Dependent"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MOType",
					ColumnDescription = "MO Type"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_Duration",
					ColumnDescription = "MO Duration"
				});
				findColumns.Add(new UDOFindColumn
				{
					ColumnAlias = "U_MOPriority",
					ColumnDescription = "MO Priority"
				});
			return findColumns;
		}

		/// <summary>
		/// No additional keys are defined; an empty list is passed to the UDOTable constructor
		/// rather than null.
		/// </summary>
		private List<IUDOTableKey> GetHeaderKeys()
		{
			return new List<IUDOTableKey>();
		}
	}
}
