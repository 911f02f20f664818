using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrder
{
    partial class PickOrderEventHandler
    {
        // The items whose changed value OnValidateAfter rebuilds the document for (set by the constructor).
        private readonly List<string> itemsToValidate;
    }
}
