using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GenerateBatches
{
    /// <summary>
    /// What the screens that open the batch generator set before they load it (the client's batch
    /// numbers screen, a pick receipt's batch selector: the document line, its warehouse and its form),
    /// as the initializer reads it.
    /// </summary>
    internal partial class GenerateBatchesForm
    {
        /// <summary>The screen that opens the generator: the client's batch numbers screen, or a pick receipt.</summary>
        internal enum ParentType
        {
            SAP,
            PickReceipt
        }

        internal static BatchGeneratorMenuEventHandler.BatchGenerateItem Data { get; set; }

        internal static ParentType ParentFormType { get; set; }

        internal static string Whs { get; set; }

        internal static string ParentFormUID { get; set; }
    }
}
