namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>The DocEntry the next pick order gets (on the add-on's connection).</summary>
        public static int GetNextDocEntry()
        {
            return GetNextDocEntry(string.Empty);
        }
    }
}
