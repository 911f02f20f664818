// Replacement of the maker's framework (CylaLia.Core), written from its callers: an error that is
// only a warning (shown as such on the status bar).
namespace CylaLia.Core.Exceptions
{
    public partial class Error
    {
        public bool IsWarning { get; set; }
    }
}
