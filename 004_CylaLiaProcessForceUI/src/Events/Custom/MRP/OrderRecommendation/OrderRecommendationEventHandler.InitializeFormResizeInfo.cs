/*
 * Builds resize information for the order recommendation form from its XML layout file and stores
 * it in the handler's formresizer field.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory, so the XML is looked up under
            // whatever directory the process is currently running in.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\MRP\OrderRecommendation\" + "DORBEFEN_OrderRecommendationForm.xml");
        }
    }
}
