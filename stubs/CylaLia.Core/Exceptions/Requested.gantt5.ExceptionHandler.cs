// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GantDataPreparer.8.cs: a failed result is recorded and shown).
namespace CylaLia.Core.Exceptions
{
    public static partial class ExceptionHandler
    {
        /// <summary>Records the errors of a failed result and shows them on the status bar.</summary>
        public static void RegisterErrorAndDisplay(Result result)
        {
            RegisterErrorAndDisplay(result.ToString(), true);
        }
    }
}
