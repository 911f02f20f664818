using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.TechnologyQueries
{
    public partial class BaseTechnologyQueries
    {
        /// <summary>The numbering series of the manufacturing orders (NNM1 of DORBEFEN_ManufacOrd): Series, SeriesName, by series.</summary>
        public CTRecordset GetManufacturingOrderSeries(string token)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"Series\", \"SeriesName\" FROM \"NNM1\" WHERE \"ObjectCode\" = @p0 ORDER BY \"Series\"", "DORBEFEN_ManufacOrd");
            return rs;
        }
    }
}
