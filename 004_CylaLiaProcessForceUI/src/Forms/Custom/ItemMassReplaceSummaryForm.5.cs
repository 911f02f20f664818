/*
 * Fills a read-only grid that lists a BOM code, revision and result text for each record. A caller
 * must set the static SummaryData before the form opens. InitializeForm locks the columns, puts
 * link arrows on code and revision, hides the row header, and writes one row per tuple. Item1,
 * Item2 and Item4 go to the code, revision and result columns. A false Item3 colors that row's
 * first two cells.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.AddOn;
using CylaLia.ProcessForce.Licensing;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom
{
    [LoadForm("UI/Forms/Custom/ItemMassReplaceSummary/ItemMassReplaceSummary.xml", new[]
    {
        "DORBEFEN_IMRS_Init"
    }, RequiredLicenceType.Production
    )]

    public partial class ItemMassReplaceSummaryForm : AbstractFormInitializer
    {
        public ItemMassReplaceSummaryForm(SAPbouiCOM.Application app) : base(app)
        {

        }
        // Write-only and static, so every form opened afterwards shows the last list assigned; if
        // it was never set, the foreach in FillSummary throws on null.
        public static List<Tuple<string,string,bool,string>> SummaryData
        {
            set { _summaryData = value; }
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                SAPbouiCOM.Grid grid = form.Items.Item("summary").Specific as SAPbouiCOM.Grid;
                SetGridState(grid);
                SAPbouiCOM.CommonSetting commonSetting = grid.CommonSetting;
                SAPbouiCOM.DataTable dt = form.DataSources.DataTables.Item("summary");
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
            DataCells bomCodes = dt.Columns.Item("bomCode").Cells;
            DataCells bomRevs = dt.Columns.Item("bomRev").Cells;
            DataCells results = dt.Columns.Item("res").Cells;
            int rowIndex = 0;
            foreach (Tuple<string, string, bool, string> tupleSummaryRecord in _summaryData)
            {
                // One row is added per tuple and filled at rowIndex, so table row N holds tuple N
                // in list order.
                dt.Rows.Add(1);
                bomCodes.Item(rowIndex).Value = tupleSummaryRecord.Item1;
                bomRevs.Item(rowIndex).Value = tupleSummaryRecord.Item2;
                results.Item(rowIndex).Value = tupleSummaryRecord.Item4;
                if (!tupleSummaryRecord.Item3)
                {
                    // DataTable cells are 0-based but CommonSetting rows are 1-based, hence
                    // rowIndex + 1; for example, the third tuple (rowIndex 2) colors grid row 3.
                    cs.SetCellBackColor(rowIndex + 1, 1, 200);
                    cs.SetCellBackColor(rowIndex + 1, 2, 200);
                }
               
                rowIndex++;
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
            GridColumn res = grid.Columns.Item("res");
            SetColumnEditable(res, false);

            GridColumn rowHeaderColumn = grid.Columns.Item("RowsHeader");
            SetColumnVisible(rowHeaderColumn, false);
        }
        private void SetColumnVisible(GridColumn gridColumn, bool isVisible)
        {
            gridColumn.Visible = isVisible;
        }


        // The column is cast to EditTextColumn so a linked object type can be set, which gives the
        // cell its link arrow.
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
