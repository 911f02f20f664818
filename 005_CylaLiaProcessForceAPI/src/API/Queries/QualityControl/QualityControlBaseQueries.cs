using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    /// <summary>The queries of the quality control screens (tests, protocols, complaints).</summary>
    public partial class QualityControlBaseQueries
    {
        /// <summary>The reference codes (U_WordCode) a test property may take, in line order.</summary>
        public CTRecordset GetTestPropertyReferenceCodes(string token, string prpCode)
        {
            return Lines(token, "@DORBEFEN_TPR1", prpCode);
        }

        /// <summary>The reference codes (U_WordCode) an item property may take, in line order.</summary>
        public CTRecordset GetReferenceCodes(string token, string prpCode)
        {
            return Lines(token, "@DORBEFEN_IPR1", prpCode);
        }

        private static CTRecordset Lines(string token, string table, string code)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT \"U_WordCode\" FROM \"" + table + "\" WHERE \"Code\" = @p0 ORDER BY \"LineId\"", code);
            return rs;
        }
    }
}
