using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.API.Queries.CostingQueries
{
    /// <summary>
    /// Queries of the costing screens over the cost categories and item costings.
    /// </summary>
    public partial class CostingBaseQueries
    {
        /// <summary>
        /// The active cost categories (@DORBEFEN_OCCT with U_Active "Y"), each as its cost category
        /// code (U_CostCode, e.g. "000") with its name, in the order of their codes.
        /// </summary>
        public List<CodeDescriptionContainer> GetActiveCostCategories(string token)
        {
            var categories = new List<CodeDescriptionContainer>();
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                rs.DoQuery("SELECT \"U_CostCode\", \"U_CostName\" FROM \"@DORBEFEN_OCCT\" WHERE \"U_Active\" = @p0 ORDER BY \"U_CostCode\"", "Y");
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    categories.Add(new CodeDescriptionContainer(rs.Fields.Item("U_CostCode").Value.ToString(), rs.Fields.Item("U_CostName").Value.ToString()));
                    rs.MoveNext();
                }
            }
            return categories;
        }
    }
}
