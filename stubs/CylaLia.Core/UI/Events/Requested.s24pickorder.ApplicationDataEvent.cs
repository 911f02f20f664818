// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// business object a data handler's Before phase built from its form (tempUdo), under the name `udo`
// that the pick order's data handlers read its error and delete check from.
namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationDataEvent
    {
        protected dynamic udo
        {
            get { return tempUdo; }
        }
    }
}
