// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the result
// fields of a simple query set as a property, under the framework's own spelling
// (queryManager.SimpleReultFields = new[] { ... }), as SimpleWhereFields sets the where fields.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public string[] SimpleReultFields
        {
            get { return resultFields; }
            set { SetSimpleResultFields(value); }
        }
    }
}
