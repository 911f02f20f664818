/*
 * Sets up the selection-criteria form when it opens: it fills the item-group and resource-group
 * combo boxes from database queries, loads warehouses into a grid, sets up the grid's columns,
 * ticks every warehouse row and translates the column captions. InitializeForm runs all of this
 * while the form is frozen, and its finally block shows and unfreezes the form even if a step
 * throws. A background thread then grows the form to at least its stored XML size. Static
 * properties and dictionaries give other code read-only access to query template strings,
 * item-to-field mappings and column translation keys.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Debug;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.MORSelectorSelectionCriteria
{
    [LoadForm("DORBEFEN_MORSSC",
        "UI/Forms/Custom/MOR Selector Selection Criteria/MORSelectorSelectionCriteria.xml",
        new string[] { "DORBEFEN_MORSched" },
        RequiredLicenceType.Scheduling, RequiredLicenceType.Base)]
    public partial class MORSelectorSelectionCriteriaForm:AbstractFormInitializer
    {
        public MORSelectorSelectionCriteriaForm(Application application):base(application)
        {
        }
        // The order matters here: GetWhsData must fill the data table before SetColumnData runs,
        // or the Select column has no cells to tick. The grid setup looks up columns named Select,
        // WhsCode and WhsName, so it depends on the query result supplying those columns.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);

                // The `as` cast gives null if the item is not a ComboBox, and AddItemGroups would
                // then throw; the finally block still shows the form.
                var itemsGrp = form.Items.Item("itemGrp").Specific as ComboBox;
                var itemGroups = GetItemGroups();
                AddItemGroups(itemsGrp, itemGroups);

                var rscGrpCB = form.Items.Item("rscGrp").Specific as ComboBox;
                var resourceGroups = GetResourceGroups();
                AddResourceGroups(rscGrpCB, resourceGroups);

                var whsDataTable = form.DataSources.DataTables.Item("whsDataTable");
                GetWhsData(whsDataTable);

                var whsGrid = form.Items.Item("wrhouses").Specific as Grid;
                SetGridState(whsGrid);

                var selectColumn = whsDataTable.Columns.Item("Select");
                SetColumnData(selectColumn, "Y");

                SetGridColumnTranslation(whsGrid);

                // The thread sleeps 10 ms so the resize usually happens after this method has
                // returned and the form has been unfrozen and shown; any exception in the thread
                // is swallowed.
                new System.Threading.Thread(() =>
                {
                    try
                    {
                        System.Threading.Thread.Sleep(10);
                        form.Freeze(true);
                        // Each dimension grows only and never shrinks: with a 400x300 form and a
                        // 350x500 XML size, the width stays 400 (not below 350) and the height
                        // becomes 500.
                        var newHeight = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var newWidth = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(newWidth, newHeight);
                        form.Freeze(false);
                    }
                    catch
                    {
                    }
                }).Start();
            }
            finally
            {
                // This runs whether or not initialization failed, so the form is never left hidden
                // or frozen; any exception still propagates to the caller.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // The blank entry added first gives the user an empty choice, so no resource group is
        // forced when the form opens.
        private void AddResourceGroups(ComboBox resourceGroupCB, List<Tuple<string, string>> resourceGroups)
        {
            resourceGroupCB.ValidValues.Add(string.Empty, string.Empty);
            foreach (var item in resourceGroups)
            {
                resourceGroupCB.ValidValues.Add(item.Item1, item.Item2);
            }
        }

        // Reads every row of the resource-group table with no filter. Unlike GetItemGroups, errors
        // are not wrapped and propagate unchanged; the finally block frees the recordset on both
        // the return path and the exception path.
        private List<Tuple<string, string>> GetResourceGroups()
        {
            CTRecordset recordSet = null;
            try
            {
                var couMan = new QueryManager();
                couMan.SimpleTableName = "@DORBEFEN_ORGR";
                couMan.SetSimpleResultFields("U_RscGrpCode", "U_RscGrpName");
                recordSet = couMan.ExecuteSimpleParameters(string.Empty);
                var itemGroups = new List<Tuple<string, string>>();
                // An empty table skips the loop and returns an empty list, which leaves only the
                // blank combo entry.
                while (!recordSet.EoF)
                {
                    var itemGrpCode = recordSet.Fields.Item("U_RscGrpCode").Value;
                    var itemGrpName = recordSet.Fields.Item("U_RscGrpName").Value;
                    itemGroups.Add(Tuple.Create(itemGrpCode, itemGrpName));
                    recordSet.MoveNext();
                }
                return itemGroups;
            }
            finally
            {
                recordSet?.CleanMemory();
            }
            
        }

        // Only columns whose UniqueID is a key in columnNameToTranslationMessageMapping get a
        // translated caption; others, such as RowsHeader, keep their existing title.
        private void SetGridColumnTranslation(Grid whsGrid)
        {
            foreach (GridColumn column in whsGrid.Columns)
            {
                var columnUniqueID = column.UniqueID;
                if (TryGetValue(columnUniqueID))
                {
                    var translationForColumn = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[columnUniqueID]);
                    column.TitleObject.Caption = translationForColumn;
                }
            }
        }

        // This only checks that the key exists; the caller then reads the dictionary a second time
        // to get the message key.
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // Writes the same value into every cell of the column; a table with zero rows leaves it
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

        // Hides the row header, makes Select a checkbox, and makes WhsCode and WhsName read-only
        // and sortable; WhsCode also becomes a link to the object type set below.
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

        // If the column is not an EditTextColumn, the `as` cast gives null and setting
        // LinkedObjectType throws.
        private void SetColumnLinkedObjectWarehouse(GridColumn whsCodeColumn)
        {
            var whsCodeEditColumn = whsCodeColumn as EditTextColumn;
            whsCodeEditColumn.LinkedObjectType = "64";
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

        // Fills the data table with the result of whsQuery; the grid's rows and columns come from
        // this result.
        private void GetWhsData(DataTable whsDataTable)
        {
            whsDataTable.ExecuteQuery(whsQuery);
        }

        // Works the same way as AddResourceGroups: a blank entry first, then one entry per
        // code/name pair in list order.
        private void AddItemGroups(ComboBox comboBox, List<Tuple<string, string>> itemGroups)
        {
            comboBox.ValidValues.Add(string.Empty, string.Empty);
            foreach (var item in itemGroups)
            {
                comboBox.ValidValues.Add(item.Item1, item.Item2);
            }
        }

        // Failures are rethrown inside a new Exception with a fixed message, and the original is
        // kept as the inner exception; the recordset is freed in every case.
        private List<Tuple<string, string>> GetItemGroups()
        {
            var itemGroups = new List<Tuple<string, string>>();
            CTRecordset recordSet = null;
            try
            {
                var couMan = new QueryManager();
                couMan.SimpleTableName = "OITB";
                couMan.SetSimpleResultFields("ItmsGrpCod", "ItmsGrpNam");
                recordSet = couMan.ExecuteSimpleParameters(string.Empty);

                // An empty result returns the empty list early; the loop would give the same
                // result anyway.
                if (recordSet.RecordCount == 0)
                {
                    return itemGroups;
                }
                while (!recordSet.EoF)
                {
                    // The group code is converted with ToString, while the name is assigned
                    // directly to a string.
                    string itemGrpCode = recordSet.Fields.Item("ItmsGrpCod").Value.ToString();
                    string itemGrpName = recordSet.Fields.Item("ItmsGrpNam").Value;
                    itemGroups.Add(Tuple.Create(itemGrpCode, itemGrpName));
                    recordSet.MoveNext();
                }

            }
            catch(Exception exception)
            {
                throw new Exception("Retrieving Material Group data failed.", exception);
            }
            finally
            {
                recordSet?.CleanMemory();
            }
            return itemGroups;
        }

        #region Properties
        // These read-only accessors give other classes the static query template strings and
        // suffix values, with no way to replace them.
        public static string MainQueryTemplate { get { return _queryTemplateMain; } }
        public static string ManufacturingOrderNumbersQueryTemplate { get { return _qtManufacturingOrderDocNumbers; } }
        public static string RequiredDateQueryTemplate { get { return _qtRequiredDates; } }
        public static string PlannedStartDatesQueryTemplate { get { return _qtPlannedStartDates; } }
        public static string PlannedEndDatesQueryTemplate { get { return _qtPlannedEndDates; } }
        public static string DistributionRulesQueryTemplate { get { return _qtDistributionRules; } }
        public static string DistributionRules1QueryTemplate { get { return _qtDistributionRules1; } }
        public static string DistributionRules2QueryTemplate { get { return _qtDistributionRules2; } }
        public static string DistributionRules3QueryTemplate { get { return _qtDistributionRules3; } }
        public static string DistributionRules4QueryTemplate { get { return _qtDistributionRules4; } }
        public static string ProjectsQueryTemplate { get { return _qtProjects; } }
        public static string SalesOrdersQueryTemplate { get { return _qtSalesOrderNumbers; } }
        public static string ResourcesQueryTemplate { get { return _qtResourceCodes; } }
        public static string ResourcesGroupTemplate { get { return _qtResourceGroup; } }
        public static string CardCodesQueryTemplate { get { return _qtCardCodes; } }
        public static string SeriesQueryTemplate { get { return _qtSeries; } }
        public static string StatusesQueryTemplate { get { return _qtStatuses; } }
        public static string ItemCodesQueryTemplatePart1 { get { return _qtItemCodesPart1; } }
        public static string ItemCodesQueryTemplatePart2 { get { return _qtItemCodesPart2; } }
        public static string WhsCodesQueryTemplatePart1 { get { return _qtWhsCodesPart1; } }
        public static string WhsCodesQueryTemplatePart2 { get { return _qtWhsCodesPart2; } }
        public static string ItemsGroupCodeQueryTemplatePart1 { get { return _qtItemsGroupCodesPart1; } }
        public static string ItemsGroupCodeQueryTemplatePart2 { get { return _qtItemsGroupCodesPart2; } }
        public static string FromSuffix { get { return _fromSuffix; } }
        public static string ToSuffix { get { return _toSuffix; } }
        #endregion

        #region Static_Fields

        // Maps form item UIDs to database column names; each criterion has an _f and a _t item
        // that map to the same column, for example morNo_f and morNo_t both map to DocNum.
        // salesOrd_f/_t also map to DocNum, so the column name alone does not tell criteria apart.
        public readonly static Dictionary<string, string> ItemUidToDbFieldMapping = new Dictionary<string, string>
        {
            { "morNo_f", "DocNum" },
            { "morNo_t", "DocNum" },
            { "distrRl_f", "OcrCode" },
            { "distrRl_t", "OcrCode" },
            { "project_f", "PrjCode" },
            { "project_t", "PrjCode" },
            { "salesOrd_f", "DocNum" },
            { "salesOrd_t", "DocNum" },
            { "customer_f", "CardCode" },
            { "customer_t", "CardCode" },
            { "itemCode_f", "ItemCode" },
            { "itemCode_t", "ItemCode" },
            { "resource_f", "U_RscCode" },
            { "resource_t", "U_RscCode" },
        };

        // Keys must match grid column UniqueIDs, and values are message keys passed to
        // Translation.GetTranslatedColumnName. The field is readonly, but the dictionary itself
        // can still be changed by any caller.
        public readonly static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
            { "Select", "CloseManufacturingOrderSelectionCriteriaSelectColumn" },
            { "WhsCode", "CloseManufacturingOrderSelectionCriteriaWhsCodeColumn" },
            { "WhsName", "CloseManufacturingOrderSelectionCriteriaWhsNameColumn" }
        };
        #endregion
    }
}
