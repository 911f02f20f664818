/*
 * Builds a read-only summary grid of bill-of-materials replacement results when its form loads.
 * InitializeForm freezes the form, configures the grid columns, then copies each entry from the
 * static SummaryData list into the form's data table, highlighting entries whose flag is false.
 * SummaryData must be assigned before the form initializes, since filling reads the list directly.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom
{
    [LoadForm("DORBEFEN_IMSS", "UI/Forms/Custom/ItemMassReplaceSummary/ItemMassReplaceSummary.xml", new string[] {"DORBEFEN_IMRS_Init" }, RequiredLicenceType.ItemMassReplace, RequiredLicenceType.ProcessForce)]
    public partial class ItemMassReplaceSummaryForm : AbstractFormInitializer
    {
        public ItemMassReplaceSummaryForm(Application app) : base(app)
        {
        }

        // Write-only; Item1 and Item2 fill the bomCode and bomRev columns, Item4 fills the res
        // column, and a false Item3 marks that row's first two cells.
        public static List<System.Tuple<string, string, bool, string>> SummaryData { set { _summaryData = value; } }
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = form.Items.Item("summary").Specific as Grid;
                SetGridState(grid);
                CommonSetting cs = grid.CommonSetting;
                DataTable dt = form.DataSources.DataTables.Item("summary");
                FillSummary(dt, cs);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        private void FillSummary(DataTable dt, CommonSetting cs)
        {
            DataCells bomCode = dt.Columns.Item("bomCode").Cells;
            DataCells bomRev = dt.Columns.Item("bomRev").Cells;
            DataCells result = dt.Columns.Item("res").Cells;
            int row = 0;
            foreach (var data in _summaryData)
            {
                // This assumes the table starts empty so that the new row's index equals row; for
                // example, the third entry adds a row and writes index 2.
                dt.Rows.Add(1);
                bomCode.Item(row).Value = data.Item1;
                bomRev.Item(row).Value = data.Item2;
                result.Item(row).Value = data.Item4;
                if (data.Item3 == false)
                {
                    // Cell settings use row + 1 while the data cells use row, so entry 0 is
                    // colored at settings row 1 and entry 2 at settings row 3.
                    cs.SetCellBackColor(row + 1, 1, 200);
                    cs.SetCellBackColor(row + 1, 2, 200);
                }
                row++;
            }
        }

        private void SetGridState(Grid grid)
        {
            GridColumn bomCode = grid.Columns.Item("bomCode");
            SetColumnEditable(bomCode, false);
            SetColumnLinkedArrow(bomCode);

            GridColumn bomRev = grid.Columns.Item("bomRev");
            SetColumnEditable(bomRev, false);
            SetColumnLinkedArrow(bomRev);

            GridColumn result = grid.Columns.Item("res");
            SetColumnEditable(result, false);

            GridColumn header = grid.Columns.Item("RowsHeader");
            SetColumnVisible(header, false);
        }

        private void SetColumnVisible(GridColumn gridColumn, bool isVisible)
        {
            gridColumn.Visible = isVisible;
        }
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
