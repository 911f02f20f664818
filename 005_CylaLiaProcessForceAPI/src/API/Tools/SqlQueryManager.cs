using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CylaLia.ProcessForce.API.Tools
{
    /// <summary>SQL text pieces the screens build their lists with.</summary>
    public static class SqlQueryManager
    {
        /// <summary>The numbers as the list of an IN (...) condition: "1,2,3"; NULL (no row matches) for none.</summary>
        public static string GenerateSqlInStatment(IEnumerable<int> values)
        {
            if (values == null || !values.Any())
                return "NULL";
            return string.Join(",", values.Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }
    }
}
