// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a query manager reused for several runs of its CommandText drops the parameters of the last run.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        /// <summary>Removes the parameters added so far.</summary>
        public void ClearParameters()
        {
            parameters.Clear();
        }
    }
}
