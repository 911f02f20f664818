using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    /// <summary>
    /// Queries on the company's own system tables.
    /// </summary>
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// The user fields of both tables (as the company names them: "@NAME" for user tables), one row
        /// each: Table, Name, Description, Type, SubType, Size, DefaultValue, IsMandatory.
        /// </summary>
        public CTRecordset GetUserDataFieldsToCompare(string token, string table1, string table2)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"TableID\" AS \"Table\", \"AliasID\" AS \"Name\", \"Descr\" AS \"Description\", \"TypeID\" AS \"Type\", " +
                "COALESCE(\"EditType\", '') AS \"SubType\", \"EditSize\" AS \"Size\", \"Dflt\" AS \"DefaultValue\", \"NotNull\" AS \"IsMandatory\" " +
                "FROM \"CUFD\" WHERE \"TableID\" IN (@p0, @p1) ORDER BY \"TableID\", \"FieldID\"", table1, table2);
            return rs;
        }
    }
}
