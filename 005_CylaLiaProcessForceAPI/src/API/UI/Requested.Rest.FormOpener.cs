// The product's own form opener (see FormOpener.cs), written from its callers in this repo.
namespace CylaLia.ProcessForce.API.UI
{
    public static partial class FormOpener
    {
        /// <summary>
        /// Set by whoever opens a client report through its selection criteria screen to get the
        /// report alone: the selection screen's load handler hides that screen and clears the flag.
        /// </summary>
        public static bool HideSelection { get; set; }
    }
}
