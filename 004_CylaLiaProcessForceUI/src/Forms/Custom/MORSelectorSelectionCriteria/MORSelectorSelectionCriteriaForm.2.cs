/*
 * Fills the manufacturing-order selector's criteria form when it opens. The item-group and
 * resource-group combo boxes are loaded from database queries, and each list starts with a blank
 * entry. The warehouse query runs into the grid's data table, the columns are configured, every
 * Select cell is checked and the known column captions are translated. A background thread then
 * enlarges the form to at least its XML size. Static read-only properties expose the class's
 * query-template strings and from/to suffixes to other classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria
{
	/// <summary>
	/// Form from which <see cref="MORSelectorForm"/> parameters with which that form is filled are selected.
	/// </summary>
	[LoadForm("UI/Forms/Custom/MOR Selector Selection Criteria/MORSelectorSelectionCriteria.xml",
			  new[] { "DORBEFEN_MORSched" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
	public partial class MORSelectorSelectionCriteriaForm : AbstractFormInitializer
	{
		// Each property only returns its backing static field, so callers read the same template
		// strings without creating the form.
		public static string MainQueryTemplate => _queryTemplateMain;
		public static string ManufacturingOrderNumbersQueryTemplate => _qtManufacturingOrderDocNumbers;

		public static string RequiredDateQueryTemplate => _qtRequiredDates;

		public static string PlannedStartDatesQueryTemplate => _qtPlannedStartDates;

		public static string PlannedEndDatesQueryTemplate => _qtPlannedEndDates;

		public static string DistributionRulesQueryTemplate => _qtDistributionRules;
		public static string DistributionRules1QueryTemplate => _qtDistributionRules1;
		public static string DistributionRules2QueryTemplate => _qtDistributionRules2;
		public static string DistributionRules3QueryTemplate => _qtDistributionRules3;
		public static string DistributionRules4QueryTemplate => _qtDistributionRules4;

		public static string ProjectsQueryTemplate => _qtProjects;

		public static string SalesOrdersQueryTemplate => _qtSalesOrderNumbers;

		public static string ResourcesQueryTemplate => _qtResourceCodes;

		public static string ResourcesGroupTemplate => _qtResourceGroup;

		public static string CardCodesQueryTemplate => _qtCardCodes;

		public static string SeriesQueryTemplate => _qtSeries;

		public static string StatusesQueryTemplate => _qtStatuses;

		// The item-code, warehouse and item-group templates come in two parts each, exposed
		// one-to-one from their fields.
		public static string ItemCodesQueryTemplatePart1 => _qtItemCodesPart1;
		public static string ItemCodesQueryTemplatePart2 => _qtItemCodesPart2;

		public static string WhsCodesQueryTemplatePart1 => _qtWhsCodesPart1;
		public static string WhsCodesQueryTemplatePart2 => _qtWhsCodesPart2;
		public static string ItemsGroupCodeQueryTemplatePart1 => _qtItemsGroupCodesPart1;
		public static string ItemsGroupCodeQueryTemplatePart2 => _qtItemsGroupCodesPart2;

		public static string FromSuffix => _fromSuffix;
		public static string ToSuffix => _toSuffix;


		// Keys come in "_f"/"_t" pairs, and both keys of a pair map to one database column. For
		// example, "morNo_f" and "morNo_t" both map to "DocNum", so the lower and upper bounds of
		// a range filter resolve to the same field. "salesOrd_f"/"salesOrd_t" also map to
		// "DocNum".
		static readonly Dictionary<string, string> ItemUidToDbFieldMapping = new Dictionary<string, string>()
		{
			{ "morNo_f" ,"DocNum"},

			{ "morNo_t" ,"DocNum"},

			{ "distrRl_f" ,"OcrCode"},

			{ "distrRl_t" ,"OcrCode"},

			{ "project_f" ,"PrjCode"},

			{"project_t" ,"PrjCode"},

			{"salesOrd_f" ,"DocNum"},

			{ "salesOrd_t" ,"DocNum"},

			{"customer_f" ,"CardCode"},

			{ "customer_t" ,"CardCode"},

			{ "itemCode_f", "ItemCode" },

			{ "itemCode_t", "ItemCode" },

			{ "resource_f", "U_RscCode" },

			{ "resource_t", "U_RscCode" }
		};
		public MORSelectorSelectionCriteriaForm(SAPbouiCOM.Application application) : base(application) { }

		// The order of steps matters here. Combo boxes are filled before the warehouse data loads.
		// The grid is configured after its data table has been queried, and the Select values are
		// written after the column became a checkbox.
		public override void InitializeForm(SAPbouiCOM.Form form)
		{
			try
			{
				// Freezing suppresses redraw while many items change. The finally block unfreezes
				// and shows the form even if a query throws, and the exception still reaches the
				// caller.
				form.Freeze(true);
				var itemGrpComboBox = form.Items.Item("itemGrp").Specific as ComboBox;
				var itemGroups = GetItemGroups();
				AddItemGroups(itemGrpComboBox, itemGroups);

				var resourceGroupCB = form.Items.Item("rscGrp").Specific as ComboBox;
				var resourceGroups = GetResourceGroups();
				AddResourceGroups(resourceGroupCB, resourceGroups);

				var whsDataTable = form.DataSources.DataTables.Item("whsDataTable");
				GetWhsData(whsDataTable);

				var whsGrid = form.Items.Item("wrhouses").Specific as SAPbouiCOM.Grid;
				SetGridState(whsGrid);
				var selectColumn = whsDataTable.Columns.Item("Select");
				// Writes "Y" into every row's Select cell, so all warehouses start out checked.
				SetColumnData(selectColumn, "Y");
				SetGridColumnTranslation(whsGrid);


				// The resize runs on its own thread after a 10 ms pause, independently of the
				// caller, so it may run after the finally block has already shown the form. Each
				// dimension is raised to its XML value when smaller: a height of 300 with
				// originalXmlHeight 450 becomes 450, while a height of 600 stays 600. Any
				// exception in this thread is swallowed by the empty catch.
				Thread t = new Thread(() =>
				{
					try
					{
						Thread.Sleep(10);
						form.Freeze(true);
						int height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
						int width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
						form.Resize(width, height);
						form.Freeze(false);
					}
					catch { }
				});
				t.Start();
			}
			finally
			{
				form.Visible = true;
				form.Freeze(false);
			}
		}

		// The blank first entry gives the user a way to choose no resource group. The other
		// entries follow in query order, with the code as value and the name as description.
		private void AddResourceGroups(SAPbouiCOM.ComboBox resourceGroupCB, List<Tuple<string, string>> resourceGroups)
		{
			resourceGroupCB.ValidValues.Add(string.Empty, string.Empty);
			foreach (var resourceGroup in resourceGroups)
			{
				resourceGroupCB.ValidValues.Add(resourceGroup.Item1, resourceGroup.Item2);
			}

		}

		/// <summary>
		/// All <see cref="Tuple"/> where Item1 contains resource group code and Item2 contains resource group name.
		/// </summary>
		/// <returns> All <see cref="Tuple"/>( resource code, resource name).</returns>
		private List<Tuple<string, string>> GetResourceGroups()
		{
			// Reads U_RscGrpCode and U_RscGrpName from every row of @DORBEFEN_ORGR, passing an
			// empty parameter string. An empty table yields an empty list. The finally block
			// releases the recordset on both success and failure.
			CTRecordset groupsRS = null;
			try
			{
				QueryManager queryManager = new QueryManager();
				queryManager.SimpleTableName = "@DORBEFEN_ORGR";
				queryManager.SetSimpleResultFields(new[] { "U_RscGrpCode",
								 "U_RscGrpName" });
				groupsRS = queryManager.ExecuteSimpleParameters(string.Empty);
				List<Tuple<string, string>> retList = new List<Tuple<string, string>>();
				while (!groupsRS.EoF)
				{
					string groupCode = groupsRS.Fields.Item("U_RscGrpCode").Value;
					string groupName = groupsRS.Fields.Item("U_RscGrpName").Value;
					retList.Add(Tuple.Create(groupCode, groupName));
					groupsRS.MoveNext();

				}
				return retList;

			}
			finally { groupsRS?.CleanMemory(); }
		}

		/// <summary>
		/// Meant for adding <see cref="SAPbouiCOM.Grid"/> translations for their columns.
		/// </summary>
		private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
		{
			{"Select","CloseManufacturingOrderSelectionCriteriaSelectColumn"},
			{"WhsCode","CloseManufacturingOrderSelectionCriteriaWhsCodeColumn"},
			{"WhsName","CloseManufacturingOrderSelectionCriteriaWhsNameColumn" }
		};
		// Only columns whose UniqueID is a key of the mapping get a translated caption. Any other
		// column, such as RowsHeader, keeps its default title.
		private void SetGridColumnTranslation(Grid whsGrid)
		{
			foreach (GridColumn gridColumn in whsGrid.Columns)
			{
				string columnName = gridColumn.UniqueID;
				if (TryGetValue(columnName))
				{
					string translatedColumnName = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[columnName]);
					gridColumn.TitleObject.Caption = translatedColumnName;
				}
			}
		}


		// Despite its name, this only reports whether the key exists and returns no value. The
		// caller then reads the value with the indexer.
		private bool TryGetValue(string id) => columnNameToTranslationMessageMapping.ContainsKey(id);

		// Writes the same value into every cell of the column. A table with zero rows is left
		// unchanged.
		private void SetColumnData(DataColumn selectColumn, string value)
		{
			var cells = selectColumn.Cells;
			var cellsCount = cells.Count;
			for (int i = 0; i < cellsCount; i++)
			{
				var cell = cells.Item(i);
				cell.Value = value;
			}
		}

		/// <summary>
		/// Sets <see cref="Grid"/> state: <br/>
		/// <para>Rows header column -> visible is false</para>
		/// <para>Select Column -> type = CheckBox; editable by default</para>
		/// <para>WhsCode Column -> editable is false; sortable; linked to warehouse</para>
		/// <para>Warehouse name column -> editable = false; sortable</para>
		/// </summary>
		private void SetGridState(Grid whsGrid)
		{
			var rowsHeaderColumn = whsGrid.Columns.Item("RowsHeader");
			SetColumnVisible(rowsHeaderColumn, false);

			var selectColumn = whsGrid.Columns.Item("Select");
			SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);
			var whsCodeColumn = whsGrid.Columns.Item("WhsCode");
			SetColumnEditable(whsCodeColumn, false);
			SetColumnSortable(whsCodeColumn, true);
			SetColumnLinkedObjectWarehouse(whsCodeColumn);
			var whsNameColumn = whsGrid.Columns.Item("WhsName");
			SetColumnEditable(whsNameColumn, false);
			SetColumnSortable(whsNameColumn, true);
		}
		private void SetColumnLinkedObjectWarehouse(GridColumn whsCodeColumn) => (whsCodeColumn as SAPbouiCOM.EditTextColumn).LinkedObjectType = "64";
		private void SetColumnSortable(GridColumn whsCodeColumn, bool sortable) => whsCodeColumn.TitleObject.Sortable = sortable;
		private void SetColumnVisible(GridColumn column, bool isVisible) => column.Visible = isVisible;
		private void SetColumnEditable(GridColumn column, bool isEditable) => column.Editable = isEditable;

		private void SetColumnType(GridColumn selectColumn, BoGridColumnType columnType) => selectColumn.Type = columnType;

		// ExecuteQuery runs whsQuery and replaces the data table's rows and columns with its
		// result. SetGridState depends on the Select, WhsCode and WhsName columns that result
		// provides.
		private void GetWhsData(DataTable whsDataTable) => whsDataTable.ExecuteQuery(whsQuery);


		// Same pattern as AddResourceGroups: a blank entry first, then each group code with its
		// name as description.
		private void AddItemGroups(SAPbouiCOM.ComboBox comboBox, List<Tuple<string, string>> itemGroups)
		{
			comboBox.ValidValues.Add(string.Empty, string.Empty);

			foreach (var itemGroup in itemGroups)
			{
				comboBox.ValidValues.Add(itemGroup.Item1, itemGroup.Item2);
			}
		}

		/// <returns><see cref="Tuple"/>(ItmsGrpCod,ItmsGrpNam)</returns>
		private List<Tuple<string, string>> GetItemGroups()
		{
			// Reads ItmsGrpCod and ItmsGrpNam from OITB. The code is converted with ToString
			// because it is stored as text in the combo box. An empty table returns the empty list
			// early.
			CTRecordset icRS = null;

			var returnTuple = new List<Tuple<string, string>>();

			try
			{

				QueryManager queryManager = new QueryManager();

				queryManager.SimpleTableName = "OITB";

				queryManager.SetSimpleResultFields(new string[] { "ItmsGrpCod", "ItmsGrpNam" });


				icRS = queryManager.ExecuteSimpleParameters(string.Empty);
				if (icRS.RecordCount == 0)
				{
					return returnTuple;
				}
				while (!icRS.EoF)
				{
					string itmsGrpCod = icRS.Fields.Item("ItmsGrpCod").Value.ToString();
					string itmsGrpNam = icRS.Fields.Item("ItmsGrpNam").Value;
					var tuple = Tuple.Create<string, string>(itmsGrpCod, itmsGrpNam);
					returnTuple.Add(tuple);
					icRS.MoveNext();
				}
				return returnTuple;
			}
			catch (Exception e)
			{
				// Any failure is rethrown as a general Exception with a fixed message, keeping the
				// cause as its inner exception. The finally block still releases the recordset.
				throw new Exception("Retrieving Material Group data failed.", e);
			}
			finally { icRS?.CleanMemory(); }
		}
	}
}
