/*
 * Shows the outcome of a BOM mass replace in a read-only grid on a form loaded from XML. Callers
 * hand in the rows through the static SummaryData setter, which fills the shared summary list.
 * InitializeForm then locks the grid columns and copies each row into the "summary" data table.
 * Rows whose success flag is false get their first two cells colored. The list must be assigned
 * before the form opens, because InitializeForm reads it.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom
{
    [LoadForm("UI/Forms/Custom/ItemMassReplaceSummary/ItemMassReplaceSummary.xml", new[] { "DORBEFEN_IMRS_Init" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.MassUpdate)]
    public partial class ItemMassReplaceSummaryForm : AbstractFormInitializer
    {
        public ItemMassReplaceSummaryForm(Application app) : base(app)
        {
        }

        // Write-only, and static: the value lands in a field shared by every instance, so the last
        // assignment before the form opens decides what it shows.
        public static List<Tuple<string, string, bool, string>> SummaryData
        {
            set => _summaryData = value;
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing stops the screen from repainting for every cell. The finally block
                // always shows and unfreezes the form, even if filling the grid throws.
                form.Freeze(true);
                var grid = form.Items.Item("summary").Specific as Grid;
                SetGridState(grid);
                var cs = grid.CommonSetting;
                var dt = form.DataSources.DataTables.Item("summary");
                FillSummary(dt, cs);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Tuple fields map as Item1 to bomCode, Item2 to bomRev and Item4 to res. Item3 is only a
        // success flag that decides coloring.
        private void FillSummary(DataTable dt, CommonSetting cs)
        {
            var bomCodeColumn = dt.Columns.Item("bomCode").Cells;
            var bomRevColumn = dt.Columns.Item("bomRev").Cells;
            var resultColumn = dt.Columns.Item("res").Cells;
            var i = 0;
            foreach (Tuple<string, string, bool, string> summaryRow in _summaryData)
            {
                // Data table cells are 0-based, but SetCellBackColor counts grid rows from 1. So
                // the first tuple (i = 0) fills cell 0 and colors grid row 1.
                dt.Rows.Add();
                bomCodeColumn.Item(i).Value = summaryRow.Item1;
                bomRevColumn.Item(i).Value = summaryRow.Item2;
                resultColumn.Item(i).Value = summaryRow.Item4;
                // A failed row has grid columns 1 and 2 painted with background value 200. The
                // result column keeps its default color.
                if (!summaryRow.Item3)
                {
                    cs.SetCellBackColor(i + 1, 1, 200);
                    cs.SetCellBackColor(i + 1, 2, 200);
                }
                i++;
            }
        }

        // All three data columns are read-only. The row header column is hidden.
        private void SetGridState(Grid grid)
        {
            var bomCodeColumn = grid.Columns.Item("bomCode");
            SetColumnEditable(bomCodeColumn, false);
            SetColumnLinkedArrow(bomCodeColumn);
            var bomRevColumn = grid.Columns.Item("bomRev");
            SetColumnEditable(bomRevColumn, false);
            SetColumnLinkedArrow(bomRevColumn);
            var result = grid.Columns.Item("res");
            SetColumnEditable(result, false);
            var rowsHeaderColumn = grid.Columns.Item("RowsHeader");
            SetColumnVisible(rowsHeaderColumn, false);
        }

        private void SetColumnVisible(GridColumn gridColumn, bool isVisible)
        {
            gridColumn.Visible = isVisible;
        }

        // Setting LinkedObjectType on the edit-text column gives it a link arrow to the object
        // type "4".
        private void SetColumnLinkedArrow(GridColumn morNumColumn)
        {
            (morNumColumn as EditTextColumn).LinkedObjectType = "4";
        }

        private void SetColumnEditable(GridColumn gridColumn, bool editable)
        {
            gridColumn.Editable = editable;
        }
    }
}
