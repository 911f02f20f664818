// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the parameters of a query manager that runs its CommandText again with other values.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        /// <summary>Drops the parameters added so far (AddParameter), before the next run's values.</summary>
        public void ClearParameters()
        {
            parameters.Clear();
        }
    }
}
