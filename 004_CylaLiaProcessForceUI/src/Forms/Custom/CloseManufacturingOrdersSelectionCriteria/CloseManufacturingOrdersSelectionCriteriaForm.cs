/*
 * Builds the selection-criteria form used before closing manufacturing orders and exposes the SQL
 * template pieces it works with. The static constructor maps each paired from/to field to one
 * database column and maps warehouse grid columns to translation keys. InitializeForm fills the
 * item-group and resource-group combo boxes from database lookups, loads the warehouse grid, ticks
 * every warehouse, translates its headers and then resizes the form. The small private helpers
 * each do one step of that setup and are called only from InitializeForm.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersSelectionCriteria
{
    [LoadForm("DORBEFEN_MORCSC", "UI/Forms/Custom/CloseManufacturingOrdersSelectionCriteria/CloseManufacturingOrdersSelectionCriteria.xml", new string[] { "DORBEFEN_MORCSC" }, (RequiredLicenceType)1024, RequiredLicenceType.RUNTIME)]
    public partial class CloseManufacturingOrdersSelectionCriteriaForm : AbstractFormInitializer
    {
        #region SQL QUERY TEMPLATES
        // Each template is held in a static field and exposed through read-only static properties,
        // so callers can read the query text but cannot replace it.
        public static string MainQueryTemplate
        {
            get
            {
                return _queryTemplateMain;
            }
        }

        public static string ManufacturingOrderNumbersQueryTemplate
        {
            get
            {
                return _queryTemplateManufacturingOrderDocNumbers;
            }
        }
        public static string RequiredDateQueryTemplate
        {
            get
            {
                return _queryTemplateRequiredDates;
            }
        }
        public static string PlannedStartDatesQueryTemplate
        {
            get
            {
                return _queryTemplatePlannedStartDates;
            }
        }
        public static string PlannedEndDatesQueryTemplate
        {
            get
            {
                return _queryTemplatePlannedEndDates;
            }
        }
        public static string DistributionRulesQueryTemplate
        {
            get
            {
                return _queryTemplateDistributionRules;
            }
        }
        public static string DistributionRules1QueryTemplate
        {
            get
            {
                return _queryTemplateDistributionRules1;
            }
        }
        public static string DistributionRules2QueryTemplate
        {
            get
            {
                return _queryTemplateDistributionRules2;
            }
        }
        public static string DistributionRules3QueryTemplate
        {
            get
            {
                return _queryTemplateDistributionRules3;
            }
        }
        public static string DistributionRules4QueryTemplate
        {
            get
            {
                return _queryTemplateDistributionRules4;
            }
        }
        public static string ProjectsQueryTemplate
        {
            get
            {
                return _queryTemplateProjects;
            }
        }
        public static string SalesOrdersQueryTemplate
        {
            get
            {
                return _queryTemplateSalesOrderNumbers;
            }
        }
        public static string ResourcesQueryTemplate
        {
            get
            {
                return _qtResourceCodes;
            }
        }
        public static string ResourcesGroupTemplate
        {
            get
            {
                return _qtResourceGroup;
            }
        }
        public static string CardCodesQueryTemplate
        {
            get
            {
                return _queryTemplateCardCodes;
            }
        }

        public static string StatusesQueryTemplate
        {
            get
            {
                return _queryTemplateStatuses;
            }
        }
        // Item, warehouse and item-group templates come as Part1 and Part2, so a caller must put
        // the two halves together around its own text instead of using one piece alone.
        public static string ItemCodesQueryTemplatePart1
        {
            get { return _queryTemplateItemCodesPart1; }
        }
        public static string ItemCodesQueryTemplatePart2
        {
            get { return _queryTemplateItemCodesPart2; }
        }
        public static string WhsCodesQueryTemplatePart1
        {
            get
            {
                return _queryTemplateWhsCodesPart1;
            }
        }
        public static string WhsCodesQueryTemplatePart2
        {
            get
            {
                return _queryTemplateWhsCodesPart2;
            }
        }
        public static string ItemsGroupCodeQueryTemplatePart1
        {
            get
            {
                return _queryTemplateItemsGroupCodesPart1;
            }
        }
        public static string ItemsGroupCodeQueryTemplatePart2
        {
            get
            {
                return _queryTemplateItemsGroupCodesPart2;
            }
        }
        // FromSuffix and ToSuffix are exposed next to the templates for callers that build names
        // for the paired _f and _t range fields.
        public static string FromSuffix
        {
            get
            {
                return _fromSuffix;
            }
        }
        public static string ToSuffix
        {
            get
            {
                return _toSuffix;
            }
        }
        #endregion
        // Runs once, before the type is first used, so both dictionaries are filled before any
        // instance or static member reads them.
        static CloseManufacturingOrdersSelectionCriteriaForm()
        {
            // Both ends of a range point to the same column: morNo_f and morNo_t both give DocNum,
            // so a from/to pair filters one column between two values. salesOrd_f and salesOrd_t
            // also give DocNum.
            ItemUidToDbFieldMapping = new Dictionary<string, string>
            {
                { "morNo_f","DocNum"},
                { "morNo_t","DocNum"},
                { "distrRl_f","OcrCode"},
                { "distrRl_t","OcrCode"},
                { "project_f","PrjCode"},
                { "project_t","PrjCode"},
                { "salesOrd_f","DocNum"},
                { "salesOrd_t","DocNum"},
                { "customer_f","CardCode"},
                { "customer_t","CardCode"},
                { "itemCode_f","ItemCode"},
                { "itemCode_t","ItemCode"},
                { "resource_f","U_RscCode"},
                { "resource_t","U_RscCode"}
            };
            // Keys must equal the grid column UniqueIDs exactly; SetGridColumnTranslation skips
            // any column whose ID is not a key here.
            columnNameToTranslationMessageMapping = new Dictionary<string, string>
            {
                {"Select", "CloseManufacturingOrderSelectionCriteriaSelectColumn" },
                { "WhsCode", "CloseManufacturingOrderSelectionCriteriaWhsCodeColumn"},
                { "WhsName", "CloseManufacturingOrderSelectionCriteriaWhsNameColumn"}
            };
        }
        public CloseManufacturingOrdersSelectionCriteriaForm(Application application) : base(application)
        {
        }

        // The order matters: the warehouse table is filled by GetWhsData before its Select column
        // is read, written or typed. The form stays frozen while it is built so it is not redrawn
        // at each step.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Sets the PrpDesc user data source to a translated message before the form is
                // shown.
                form.DataSources.UserDataSources.Item("PrpDesc").ValueEx = Translation.GetTranslatedMessage("DORBEFEN_ItemPropertiesSelector_Ignore");
                var itemGroupsCb = form.Items.Item("itemGrp").Specific as ComboBox;
                var itemGroups = GetItemGroups();
                FillItemWithItemGroups(itemGroupsCb, itemGroups);
                var resourceGroupCB = form.Items.Item("rscGrp").Specific as ComboBox;
                var ms = GetResourceGroups();
                AddResourceGroups(resourceGroupCB, ms);
                var whsDataTable = form.DataSources.DataTables.Item("whsDataTable");
                GetWhsData(whsDataTable);
                var whsGrid = form.Items.Item("wrhouses").Specific as Grid;
                SetGridState(whsGrid);
                var selectColumn = whsDataTable.Columns.Item("Select");
                // Writing "Y" into every row after the query means each warehouse starts out
                // selected.
                SetColumnData(selectColumn, "Y");
                SetGridColumnTranslation(whsGrid);
                // The form is shown and unfrozen, given a 10 ms pause, then frozen again so the
                // resize below works on the size it actually got once displayed.
                form.Visible = true;
                form.Freeze(false);
                System.Threading.Thread.Sleep(10);
                form.Freeze(true);
                // Each side is kept at least as large as the XML layout: a height of 400 against
                // an originalXmlHeight of 500 becomes 500, while 600 stays 600.
                var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                form.Resize(width, height);
                form.Freeze(false);

            }
            catch (Exception ex)
            {
                // The bare throw passes the exception on unchanged, keeping its stack trace.
                throw;
            }
        }

        // An empty entry is added first so the combo box can also show no resource group; the
        // database pairs follow in the order they were read.
        private void AddResourceGroups(ComboBox resourceGroupCB, List<Tuple<string, string>> resourceGroups)
        {
            resourceGroupCB.ValidValues.Add(string.Empty, string.Empty);
            foreach (var tup in resourceGroups)
            {
                resourceGroupCB.ValidValues.Add(tup.Item1, tup.Item2);
            }
        }

        // Reads U_RscGrpCode and U_RscGrpName from every row that QueryManager returns for
        // @DORBEFEN_ORGR and turns each row into a code/name tuple. The recordset is released in
        // finally whether the loop ends normally or throws.
        private List<Tuple<string, string>> GetResourceGroups()
        {
            CTRecordset rs = null;
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_ORGR";
                qm.SetSimpleResultFields("U_RscGrpCode", "U_RscGrpName");
                rs = qm.ExecuteSimpleParameters(string.Empty);
                var results = new List<Tuple<string, string>>();
                while (!rs.EoF)
                {
                    var code = rs.Fields.Item("U_RscGrpCode").Value;
                    var name = rs.Fields.Item("U_RscGrpName").Value;
                    var tuple = Tuple.Create(code, name);
                    results.Add(tuple);
                    rs.MoveNext();
                }
                return results;
            }
            finally
            {
                rs.CleanMemory();
            }
        }

        // Only columns that have a key in columnNameToTranslationMessageMapping get a translated
        // caption; all other columns keep their current title.
        private void SetGridColumnTranslation(Grid whsGrid)
        {
            var columns = whsGrid.Columns;

            foreach (GridColumn column in columns)
            {
                var colId = column.UniqueID;
                if (TryGetValue(colId))
                {
                    var translatedColName = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[colId]);
                    column.TitleObject.Caption = translatedColName;
                }
            }
        }


        // Checks only whether the key exists; the caller then reads the value with the indexer.
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }


        // Overwrites every cell in the column with the same value; an empty table leaves nothing
        // to change.
        private void SetColumnData(DataColumn selectColumn, string value)
        {
            var dataCells = selectColumn.Cells;
            var n = dataCells.Count;
            for (var i = 0; i < n; i++)
            {
                var cell = dataCells.Item(i);
                cell.Value = value;
            }
        }

        // Hides the row header column, shows Select as check boxes, and makes WhsCode and WhsName
        // read-only but sortable, so the check box is the only thing a user can change. It expects
        // the columns RowsHeader, Select, WhsCode and WhsName to exist.
        private void SetGridState(Grid whsGrid)
        {
            var rowHeaderColumn = whsGrid.Columns.Item("RowsHeader");
            SetColumnVisible(rowHeaderColumn, false);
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

        // The result of the as-cast is used directly, so the column must be an edit-text column
        // for the link to be set.
        private void SetColumnLinkedObjectWarehouse(GridColumn whsCodeColumn)
        {
            (whsCodeColumn as EditTextColumn).LinkedObjectType = "64";
        }

        private void SetColumnSortable(GridColumn whsCodeColumn, bool sortable)
        {
            whsCodeColumn.TitleObject.Sortable = sortable;
        }

        private void SetColumnVisible(GridColumn column, bool isVisible)
        {
            column.Visible = isVisible;
        }
        private void SetColumnEditable(GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }
        private void SetColumnType(GridColumn selectColumn, BoGridColumnType columnType)
        {
            selectColumn.Type = columnType;
        }

        // Runs whsQuery on the data table, which replaces its rows and columns with the query
        // result; the grid reads its columns from this table.
        private void GetWhsData(DataTable whsDataTable)
        {
            whsDataTable.ExecuteQuery(whsQuery);
        }

        // Same pattern as AddResourceGroups: a blank first entry, then each group code as the
        // value and its name as the description.
        private void FillItemWithItemGroups(ComboBox comboBox, List<Tuple<string, string>> itemGroups)
        {
            comboBox.ValidValues.Add(string.Empty, string.Empty);
            foreach (var itemGroup in itemGroups)
            {
                comboBox.ValidValues.Add(itemGroup.Item1, itemGroup.Item2);
            }
        }
        // Reads ItmsGrpCod and ItmsGrpNam from OITB through QueryManager. An empty recordset
        // returns the empty list at once.
        private List<Tuple<string, string>> GetItemGroups()
        {
            var results = new List<Tuple<string, string>>();
            CTRecordset rs = null;
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "OITB";
                qm.SetSimpleResultFields("ItmsGrpCod", "ItmsGrpNam");
                rs = qm.ExecuteSimpleParameters(string.Empty);
                if (rs.RecordCount == 0)
                {
                    return results;
                }
                while (!rs.EoF)
                {
                    // The code field is turned into a string with ToString so it fits the string
                    // tuple, while the name is assigned as it is.
                    string code = rs.Fields.Item("ItmsGrpCod").Value.ToString();
                    string name = rs.Fields.Item("ItmsGrpNam").Value;
                    var tuple = Tuple.Create<string, string>(code, name);
                    results.Add(tuple);
                    rs.MoveNext();
                }
                return results;
            }
            catch (Exception ex)
            {
                // Any failure is wrapped in a new exception with a fixed message, and the original
                // is kept as the inner exception.
                throw new Exception("Retrieving Material Group data failed.", ex);
            }
            finally
            {
                // The null check covers a failure before the recordset is created, so CleanMemory
                // is called only on a recordset that exists.
                if (rs != null)
                {
                    rs.CleanMemory();
                }
            }
        }

    }

}
