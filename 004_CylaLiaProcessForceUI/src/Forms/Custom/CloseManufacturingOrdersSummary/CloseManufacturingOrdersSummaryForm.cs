/*
 * Shows the results of closing manufacturing orders in a read-only grid, taken from the static
 * _data list that must be filled before the form opens. InitializeForm first sets the grid
 * columns' editability, link arrow and visibility, then copies each result into the "summaryDT"
 * data table and colours the rows of orders that were not closed. Last, it replaces the captions
 * of the mapped columns with translated text.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrdersSummary
{
    [LoadForm("DORBEFEN_MORS", "UI/Forms/Custom/CloseManufacturingOrdersSummary/CloseManufacturingOrdersSummary.xml", new[] { "DORBEFEN_MORS" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Base)]
    public partial class CloseManufacturingOrdersSummaryForm : AbstractFormInitializer
    {
        public CloseManufacturingOrdersSummaryForm(global::SAPbouiCOM.Application application) : base(application)
        {
        }

        [Log("extreeme")]
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            var whsGrid = form.Items.Item("summaryDG").Specific as Grid;
            SetGridState(whsGrid);
            FillSummaryDataTable(form, whsGrid);
            SetGridColumnTranslation(whsGrid);
        }

        private void SetGridColumnTranslation(Grid whsGrid)
        {
            foreach (GridColumn whsColumn in whsGrid.Columns)
            {
                var columnUid = whsColumn.UniqueID;
                // Only columns listed in the mapping get a new caption; any other column keeps its
                // default title.
                if (TryGetValue(columnUid))
                {
                    var translation = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[columnUid]);
                    // A result starting with "Translation" is taken as a missing translation, so
                    // the default caption is left in place.
                    if (!translation.StartsWith("Translation"))
                    {
                        whsColumn.TitleObject.Caption = translation;
                    }
                }
            }
        }

        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // The closing results (order number, closed, message) the closing sets before it opens the summary.
        internal static List<Tuple<int, bool, string>> _data = new List<Tuple<int, bool, string>>();

        // Maps grid column unique IDs to the translation message keys used for their captions.
        private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>
        {
            { "MorNum", "CloseManufacturingOrderSummaryManufacturingOrderNumberColumn" },
            { "Status", "CloseManufacturingOrderSummaryStatusColumn" }
        };

        /// <summary>
        /// Fills the summary data table and highlights orders that were not closed
        /// </summary>
        /// <param name="form">Open form holding the summary data table</param>
        /// <param name="grid">Grid of the form whose cells are highlighted</param>
        private static void FillSummaryDataTable(global::SAPbouiCOM.Form form, global::SAPbouiCOM.Grid grid)
        {
            // Freezing stops the form from redrawing while rows are added and coloured; the
            // matching unfreeze comes after the loop.
            form.Freeze(true);

            var settings = grid.CommonSetting;

            var dataTable = form.DataSources.DataTables.Item("summaryDT");

            var morNumColumn = dataTable.Columns.Item("MorNum").Cells;
            var statusColumn = dataTable.Columns.Item("Status").Cells;

            // Serves as both the zero-based data-table row index and, plus one, the grid row
            // passed to SetCellBackColor.
            var index = 0;
            foreach (var closeManufacturingOrder in _data)
            {
                dataTable.Rows.Add();

                // Item1 is the order number and Item3 the message; Item2, the closed flag, only
                // decides the highlight below.
                morNumColumn.Item(index).Value = closeManufacturingOrder.Item1;
                statusColumn.Item(index).Value = closeManufacturingOrder.Item3;

                if (!closeManufacturingOrder.Item2)
                {
                    // Grid rows and columns here are counted from one, so the first result (index
                    // 0) colours row 1, in columns 1 and 2, with colour value 200.
                    settings.SetCellBackColor(index + 1, 1, 200);
                    //next column (in this case Status column only) should be marked as well
                    settings.SetCellBackColor(index + 1, 2, 200);
                }
                index++;
            }

            form.Freeze(false);
        }

        private void SetGridState(Grid grid)
        {
            //MorNum settings
            var morNumColumn = grid.Columns.Item("MorNum");
            // Both visible columns are read-only, so the summary can be viewed but not edited.
            SetColumnEditable(morNumColumn, false);
            SetColumnLinkedArrow(morNumColumn);

            //Status column settings
            var statusColumn = grid.Columns.Item("Status");
            SetColumnEditable(statusColumn, false);

            //Row number column
            var rowsHeaderColumn = grid.Columns.Item("RowsHeader");
            // Hides the row-number column so only the order number and status show.
            SetColumnVisible(rowsHeaderColumn, false);
        }

        private void SetColumnVisible(GridColumn gridColumn, bool isVisible) =>
            gridColumn.Visible = isVisible;

        // Sets the linked object type to "4" on the order-number column, read as an edit-text
        // column.
        private void SetColumnLinkedArrow(GridColumn morNumColumn) =>
            (morNumColumn as EditTextColumn).LinkedObjectType = "4";

        private void SetColumnEditable(GridColumn gridColumn, bool editable) =>
            gridColumn.Editable = editable;
    }
}
