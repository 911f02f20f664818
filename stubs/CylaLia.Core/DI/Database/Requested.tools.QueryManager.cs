// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the where fields of a simple query set as a property (queryManager.SimpleWhereFields = new[] { ... }).
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public string[] SimpleWhereFields
        {
            get { return whereFields; }
            set { SetSimpleWhereFields(value); }
        }
    }
}
