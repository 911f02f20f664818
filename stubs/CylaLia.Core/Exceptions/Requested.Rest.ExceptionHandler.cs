// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>Records the error and shows it on the client's status bar.</summary>
        public static void ShowErrorInStatusBar(string message)
        {
            RegisterError(message, true);
        }
    }
}
