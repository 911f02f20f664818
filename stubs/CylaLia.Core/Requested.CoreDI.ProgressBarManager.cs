// Replacement of the maker's framework (CylaLia.Core), written from its callers. Requested by the
// DI side (upgrade actions take one); the UI side owns this type and absorbs this file.
namespace CylaLia.Core.UI.ProgressBars
{
    public partial class ProgressBarManager
    {
    }
}
