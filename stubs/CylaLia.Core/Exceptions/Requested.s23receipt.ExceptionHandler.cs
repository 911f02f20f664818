// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>A result's errors, registered and shown as the message overload shows them.</summary>
        public static void RegisterErrorAndDisplay(Result result, bool show)
        {
            RegisterErrorAndDisplay(result.ToString(), show);
        }
    }
}
