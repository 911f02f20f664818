/*
 * Shows a read-only grid that summarizes per-row results for BOM codes and revisions. A static
 * setter receives the rows as tuples before the form opens. InitializeForm then locks and hides
 * grid columns and copies each tuple into the form's "summary" data table. SummaryData must be
 * assigned before initialization, because FillSummary iterates it directly.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom
{
    [LoadForm("DORBEFEN_IMSS", "UI/Forms/Custom/ItemMassReplaceSummary/ItemMassReplaceSummary.xml", new[] { "DORBEFEN_IMRS_Init" }, (RequiredLicenceType)1024, (RequiredLicenceType)1)]
    public partial class ItemMassReplaceSummaryForm : AbstractFormInitializer
    {
        public ItemMassReplaceSummaryForm(Application app) : base(app)
        {
        }

        // Write-only and static, so one value is shared by every instance of the form. Each tuple
        // holds code, revision, success flag and result text.
        public static List<Tuple<string, string, bool, string>> SummaryData { set => _summaryData = value; }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops repainting while rows are added. The finally block shows and
                // unfreezes the form even if filling throws.
                form.Freeze(true);

                Grid grid = form.Items.Item("summary").Specific as Grid;
                this.SetGridState(grid);

                CommonSetting commonSetting = grid.CommonSetting;
                DataTable dt = form.DataSources.DataTables.Item("summary");

                FillSummary(dt, commonSetting);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        private void FillSummary(DataTable dt, CommonSetting cs)
        {
            DataCells bomCodeCells = dt.Columns.Item("bomCode").Cells;
            DataCells bomRevCells = dt.Columns.Item("bomRev").Cells;
            DataCells resCells = dt.Columns.Item("res").Cells;

            var row = 0;
            foreach (var item in _summaryData)
            {
                // Appends exactly one row per tuple, so the running row counter stays equal to the
                // new row's zero-based index.
                dt.Rows.Add(1);
                bomCodeCells.Item(row).Value = item.Item1;
                bomRevCells.Item(row).Value = item.Item2;
                resCells.Item(row).Value = item.Item4;

                if (!item.Item3)
                {
                    // Cell coloring uses an index one higher than the data-table row. For example,
                    // the third tuple (row 2) with a false flag colors grid row 3.
                    cs.SetCellBackColor(row + 1, 1, 200);
                    cs.SetCellBackColor(row + 1, 2, 200);
                }

                row++;
            }
        }

        private void SetGridState(Grid grid)
        {
            GridColumn col = grid.Columns.Item("bomCode");
            SetColumnEditable(col, false);
            // The cast requires this column to be an edit-text column, or it throws.
            SetColumnLinkedArrow(col);

            col = grid.Columns.Item("bomRev");
            this.SetColumnEditable(col, false);
            SetColumnLinkedArrow(col);

            col = grid.Columns.Item("res");
            this.SetColumnEditable(col, false);

            // Hides the row header column so only the three data columns show.
            col = grid.Columns.Item("RowsHeader");
            this.SetColumnVisible(col, false);
        }

        private void SetColumnVisible(GridColumn gridColumn, bool isVisible)
        {
            gridColumn.Visible = isVisible;
        }

        private void SetColumnLinkedArrow(GridColumn morNumColumn)
        {
            ((EditTextColumn)morNumColumn).LinkedObjectType = "4";
        }

        private void SetColumnEditable(GridColumn gridColumn, bool editable)
        {
            gridColumn.Editable = editable;
        }
    }
}
