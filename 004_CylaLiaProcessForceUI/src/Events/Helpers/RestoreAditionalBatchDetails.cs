/*
 * Exposes a static hook that has the generator restore the additional batch details UI.
 */
using CylaLia.ProcessForce.API.Generators;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class RestoreAditionalBatchDetails
    {
        public static void Restore(string token)
        {
            AdditionalBatchDetailsGenerator.RestoreBatchDetailsUI();
        }
    }
}
