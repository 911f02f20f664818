using CylaLia.Core.DI.Database;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Tools.SeriesConfiguration
{
    /// <summary>
    /// The series configuration screen (form DORBEFEN_SrsConf, opened from the client's general settings): each
    /// numbering series of the manufacturing order with the production order series tied to it, one row of 001's
    /// manufacturing order series configuration (table @DORBEFEN_OMSC: U_ManOrderSeriesId, U_ProdOrderSeriesId) per
    /// manufacturing order series. The screen's grid and data table are both named "Series".
    /// </summary>
    public class SeriesConfigurationManager
    {
        private const string ManufacturingOrderObject = "DORBEFEN_ManufacOrd";
        private const string ProductionOrderObject = "202";
        private const string SeriesUid = "Series";
        private const string ManufacturingOrderSeriesColumn = "ManOrderSeriesId";
        private const string ManufacturingOrderSeriesNameColumn = "ManOrderSeriesName";
        private const string ProductionOrderSeriesColumn = "ProdOrderSeriesId";

        private string token;

        public void Initialize(string token)
        {
            this.token = token;
        }

        /// <summary>Lists the manufacturing order's series with the production order series saved for each; the
        /// production order series column offers the production order's series (an empty choice unties one).</summary>
        public void InitializeForm(Form form)
        {
            DataTable table = form.DataSources.DataTables.Item(SeriesUid);
            table.Rows.Clear();
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT T0.\"Series\", T0.\"SeriesName\", COALESCE(T1.\"U_ProdOrderSeriesId\", '') AS \"ProdOrderSeriesId\" FROM \"NNM1\" T0 " +
                    "LEFT JOIN \"@DORBEFEN_OMSC\" T1 ON T1.\"U_ManOrderSeriesId\" = CAST(T0.\"Series\" AS VARCHAR(11)) WHERE T0.\"ObjectCode\" = @p0 ORDER BY T0.\"Series\"",
                    ManufacturingOrderObject);
                for (int row = 0; !rs.EoF; row++, rs.MoveNext())
                {
                    table.Rows.Add(1);
                    table.SetValue(ManufacturingOrderSeriesColumn, row, System.Convert.ToInt32(rs.Fields.Item("Series").Value));
                    table.SetValue(ManufacturingOrderSeriesNameColumn, row, System.Convert.ToString(rs.Fields.Item("SeriesName").Value));
                    table.SetValue(ProductionOrderSeriesColumn, row, System.Convert.ToString(rs.Fields.Item("ProdOrderSeriesId").Value));
                }
            }

            SAPbouiCOM.Grid grid = (SAPbouiCOM.Grid)form.Items.Item(SeriesUid).Specific;
            var productionOrderSeries = (ComboBoxColumn)grid.Columns.Item(ProductionOrderSeriesColumn);
            productionOrderSeries.ValidValues.Add(string.Empty, string.Empty);
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" = @p0 ORDER BY \"Series\"", ProductionOrderObject);
                for (; !rs.EoF; rs.MoveNext())
                {
                    productionOrderSeries.ValidValues.Add(System.Convert.ToString(rs.Fields.Item("Series").Value), System.Convert.ToString(rs.Fields.Item("SeriesName").Value));
                }
            }
            productionOrderSeries.DisplayType = BoComboDisplayType.cdt_Description;
            form.Mode = BoFormMode.fm_OK_MODE;
        }

        /// <summary>Writes the screen's rows: a manufacturing order series with a production order series is saved
        /// with it (its code and name are the manufacturing order series), one without none.</summary>
        public static void SaveToDatabase(Form form)
        {
            DataTable table = form.DataSources.DataTables.Item(SeriesUid);
            using (var rs = new CTRecordset())
            {
                rs.DoQuery("DELETE FROM \"@DORBEFEN_OMSC\"");
                for (int row = 0; row < table.Rows.Count; row++)
                {
                    string manufacturingOrderSeries = System.Convert.ToString(table.GetValue(ManufacturingOrderSeriesColumn, row));
                    string productionOrderSeries = System.Convert.ToString(table.GetValue(ProductionOrderSeriesColumn, row)).Trim();
                    if (string.IsNullOrEmpty(productionOrderSeries)) continue;
                    rs.DoQuery("INSERT INTO \"@DORBEFEN_OMSC\" (\"Code\", \"Name\", \"U_ManOrderSeriesId\", \"U_ProdOrderSeriesId\") VALUES (@p0, @p0, @p0, @p1)",
                        manufacturingOrderSeries, productionOrderSeries);
                }
            }
        }
    }
}
