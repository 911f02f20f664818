using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections.Generic;
using BoFormItemTypes = SAPbouiCOM.BoFormItemTypes;

namespace CylaLia.ProcessForce.UI.Forms.Custom
{
    [CylaLia.Core.UI.Attributes.LoadForm("UI/Forms/Custom/ItemMassReplaceSummary/ItemMassReplaceSummary.xml", new string[] { "DORBEFEN_IMRS_Init" }, RequiredLicenceType.MassReplaceModule, RequiredLicenceType.WhsModule)]
    public partial class ItemMassReplaceSummaryForm : AbstractFormInitializer
    {
        // Write-only hand-off: the caller stores the replacement results here before the form
        // loads. Tuple fields are BOM code, revision, success flag and result text.
        public static List<System.Tuple<string, string, bool, string>> SummaryData { set => _summaryData = value; }

        public ItemMassReplaceSummaryForm(SAPbouiCOM.Application app) : base(app)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                Grid grid = form.Items.Item("summary").Specific as Grid;
                // Column settings are applied before the data is filled, so the rows are added to
                // columns that are already read-only.
                SetGridState(grid);

                CommonSetting commonSetting = grid.CommonSetting;
                DataTable dt = form.DataSources.DataTables.Item("summary");
                FillSummary(dt, commonSetting);
            }
            finally
            {
                // Runs even if filling fails, so the form is always shown and unfrozen rather than
                // left hidden and locked.
                form.Visible = true;
                form.Freeze(false);
            }
            
        }
        private void FillSummary(DataTable dt, CommonSetting cs)
        {
            DataCells bomCodeCell = dt.Columns.Item("bomCode").Cells;
            DataCells bomRevCell = dt.Columns.Item("bomRev").Cells;
            DataCells resultCell = dt.Columns.Item("res").Cells;
            int rowCounter = 0;
            // _summaryData must be assigned through SummaryData before the form opens, since a
            // null list throws here and an empty list leaves the grid empty.
            foreach (var data in _summaryData)
            {
                // Rows are added one at a time so rowCounter always points at the row just
                // appended; the cell writes below rely on that index.
                dt.Rows.Add(1);
                bomCodeCell.Item(rowCounter).Value = data.Item1;
                bomRevCell.Item(rowCounter).Value = data.Item2;
                resultCell.Item(rowCounter).Value = data.Item4;

                // Item3 is the success flag; only failed replacements get the highlighted
                // background, and successful rows keep the default colour.
                if (!data.Item3)
                {
                    // Grid rows are addressed 1-based here while data-table rows start at 0, so
                    // the first tuple (rowCounter 0) colours grid row 1. Columns 1 and 2 are the
                    // BOM code and revision columns.
                    cs.SetCellBackColor(rowCounter + 1, 1, 200);
                    cs.SetCellBackColor(rowCounter + 1, 2, 200);
                }

                rowCounter++;
            }
        }
        private void SetGridState(Grid grid)
        {
            GridColumn gridBomCodeColumn = grid.Columns.Item("bomCode");
            SetColumnEditable(gridBomCodeColumn, false);
            SetColumnLinkedArrow(gridBomCodeColumn);

            GridColumn gridBomRevColumn = grid.Columns.Item("bomRev");
            SetColumnEditable(gridBomRevColumn, false);
            SetColumnLinkedArrow(gridBomRevColumn);

            GridColumn gridResultColumn = grid.Columns.Item("res");
            SetColumnEditable(gridResultColumn, false);

            GridColumn gridRowsHeaderColumn = grid.Columns.Item("RowsHeader");
            SetColumnVisible(gridRowsHeaderColumn, false);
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
