// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The base of the data a screen's HTML control is given: the calendar screens' data classes derive from it (nothing calls a member of it).
namespace CylaLia.Core.UI.HTMLControls.CustomController
{
    public abstract class CustomDataConnector
    {
    }
}
