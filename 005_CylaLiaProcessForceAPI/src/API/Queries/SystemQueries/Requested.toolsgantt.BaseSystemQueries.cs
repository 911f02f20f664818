using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// The stored layout (table DORBEFEN_OCLC) of the columns of a matrix, one row per stored
        /// column among those asked for: Id, Width, IsVisible ("Y"/"N"), IsEditable ("Y"/"N").
        /// </summary>
        public CTRecordset GetColumnConfiguration(string token, string parentId, List<string> columnIds)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            var values = new List<object> { parentId };
            values.AddRange(columnIds ?? new List<string>());
            string columns = columnIds == null || columnIds.Count == 0
                ? "NULL"
                : string.Join(", ", columnIds.Select((p, i) => "@p" + (i + 1)));
            rs.DoQuery("SELECT \"U_ColumnId\" AS \"Id\", \"U_ColumnWidth\" AS \"Width\", \"U_IsColumnVisible\" AS \"IsVisible\", " +
                "\"U_IsColumnEditable\" AS \"IsEditable\" FROM \"@DORBEFEN_OCLC\" WHERE \"U_ParentId\" = @p0 AND \"U_ColumnId\" IN (" + columns + ")",
                values.ToArray());
            return rs;
        }
    }
}
