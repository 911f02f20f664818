/*
 * Prepares the quality control test report form when it loads. InitializeForm freezes the form,
 * gives each of the two property matrices one row, and shows descriptions in the two status combo
 * boxes when the form type matches. It then fills the warehouse grid: a query loads the form's
 * data table, the grid columns are set up, every row's Select cell gets Y, and column titles are
 * translated through a column-to-message mapping. Any failure is shown on the status bar and
 * registered, and the form is still made visible and unfrozen.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlReport
{
    using System.Collections.Generic;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Report;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    [LoadForm("DORBEFEN_QCTREP", @"UI/Forms/Custom/QualityControl/QualityControlReport/DORBEFEN_QualityControlTestReport.xml", new[] { "DORBEFEN_QCTREP" }, RequiredLicenceType.QualityControl, RequiredLicenceType.StandardMonitoring)]
    internal partial class QualityControlTestReport : AbstractFormInitializer
    {
        public QualityControlTestReport(SAPbouiCOM.Application application)
            : base(application)
        {
        }



        internal class Controls
        {
        }

        public static string FromSuffix => _fromSuffix;
        public static string ToSuffix => _toSuffix;

        public class DataSources
        {
            public struct ItemProperties
            {
                internal class UserDataSources
                {
                }
            }
        }

        public class TestResults
        {

            public class Properties
            {

                public class Columns
                {
                }
            }
        }

        public class Details
        {
            public class Batches
            {
            }
        }

        /// <summary>
        /// Connect FormItem and ReportItem,
        /// </summary>
        internal static Dictionary<string, string> ItemUidToDbFieldMapping = new Dictionary<string, string>()
        {
                    {"itemCode_f", "ItemCode" },
                    { "itemCode_t", "ItemCode" },
                    { "batch_f", "BatchNum" },
                    { "batch_t", "BatchNum" },
        };

        internal class ChooseFromLists
        {
        }
        // Runs the setup steps in a fixed order inside one freeze. GetWhsData must come before
        // SetColumnData, because the number of Select cells written is the number of rows the
        // query returned.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the form from redrawing after each of the item changes below. The
                // finally block always releases it.
                form.Freeze(true);
                (form.Items.Item("ItPropMtx").Specific as Matrix).AddRow(1);
                (form.Items.Item("TsPropMtx").Specific as Matrix).AddRow(1);
                InitializeComboBoxControls(form);
                DataTable whsDataTable = form.DataSources.DataTables.Item("whsDataTable");
                GetWhsData(whsDataTable);
                Grid whsGrid = form.Items.Item("wrhouses").Specific as Grid;
                SetGridState(whsGrid);
                DataColumn selectColumn = whsDataTable.Columns.Item("Select");
                SetColumnData(selectColumn, "Y");
                SetGridColumnTranslation(whsGrid);
            }
            catch (System.Exception e)
            {
                // An exception from any step skips the remaining steps, so the form can open
                // partly set up, for example with an empty warehouse grid.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on success and on failure, so the form is never left hidden or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        private void InitializeComboBoxControls(Form form)
        {
            // The combo box changes apply only when the form's TypeEx equals FormTypeEx; other
            // form types skip them.
            if (form.TypeEx == FormTypeEx)
            {
                ((ComboBox)form.Items.Item("U_Status").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                ((ComboBox)form.Items.Item("U_TStatus").Specific).ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
        }

        // Hides the row header, turns Select into a check box, and makes the warehouse code and
        // name read-only but sortable. AffectsFormMode is false on these columns so ticking a box
        // or sorting does not put the form into update mode.
        private void SetGridState(SAPbouiCOM.Grid whsGrid)
        {
            GridColumn rowHeaderColumn = whsGrid.Columns.Item("RowsHeader");
            SetColumnVisible(rowHeaderColumn, false);

            GridColumn selectColumn = whsGrid.Columns.Item("Select");
            selectColumn.AffectsFormMode = false;
            SetColumnType(selectColumn, BoGridColumnType.gct_CheckBox);

            GridColumn whsCodeColumn = whsGrid.Columns.Item("WhsCode");
            whsCodeColumn.AffectsFormMode = false;
            SetColumnEditable(whsCodeColumn, false);
            SetColumnSortable(whsCodeColumn, true);
            SetColumnLinkedObjectWarehouse(whsCodeColumn);

            GridColumn whsNameColumn = whsGrid.Columns.Item("WhsName");
            whsNameColumn.AffectsFormMode = false;
            SetColumnEditable(whsNameColumn, false);
            SetColumnSortable(whsNameColumn, true);
        }

        /// <summary>
        /// Dictionary contains mapping between grid column name and message text code to translate.
        /// </summary>
        private readonly static Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
            { "Select", "CloseManufacturingOrderSelectionCriteriaSelectColumn" },
            { "WhsCode", "CloseManufacturingOrderSelectionCriteriaWhsCodeColumn" },
            { "WhsName", "CloseManufacturingOrderSelectionCriteriaWhsNameColumn" }
        };
        // Walks every grid column and retitles only those whose UniqueID is a key in the mapping.
        // Other columns, such as RowsHeader, keep their current caption.
        private void SetGridColumnTranslation(SAPbouiCOM.Grid whsGrid)
        {
            foreach (GridColumn column in whsGrid.Columns)
            {
                var columnId = column.UniqueID;

                // TryGetValue only checks the key; the indexer on the next line does the lookup,
                // and it cannot throw because the key was just confirmed.
                if (TryGetValue(columnId))
                {
                    var translation = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[columnId]);
                    column.TitleObject.Caption = translation;
                }
            }
        }

        private void SetColumnLinkedObjectWarehouse(GridColumn whsCodeColumn)
        {
            // The as cast gives null if WhsCode is not an edit text column. The next line would
            // then throw, and InitializeForm's catch would report the error.
            var whsColumnEx = whsCodeColumn as EditTextColumn;
            // LinkedObjectType takes a string, so the enum is turned into its integer code and
            // then into text.
            whsColumnEx.LinkedObjectType = ((int)BoLinkedObject.lf_Warehouse).ToString();
        }

        private void SetColumnData(DataColumn selectColumn, string value)
        {
            var dataCells = selectColumn.Cells;
            var cellsCount = dataCells.Count;
            // Count is read once before the loop. With zero rows the loop body never runs, and
            // nothing is written.
            for (int i = 0; i < cellsCount; ++i)
            {
                var cell = dataCells.Item(i);
                cell.Value = value;
            }
        }

        private void GetWhsData(DataTable whsDataTable)
        {
            whsDataTable.ExecuteQuery(whsQuery);
        }

        // Used only as a membership test against the column translation mapping; it returns no
        // value, despite its name.
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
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

    }
}
