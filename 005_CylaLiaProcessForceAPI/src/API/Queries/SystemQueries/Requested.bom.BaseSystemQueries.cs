using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>The items' properties (client table OITG): number, name; by number.</summary>
        public CTRecordset GetProperties(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"ItmsTypCod\", \"ItmsGrpNam\" FROM \"OITG\" ORDER BY \"ItmsTypCod\"");
            return rs;
        }
    }
}
