using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    partial class ForecastEventHandler
    {
        /// <summary>The forecast screen's items whose changed value is validated (the constructor fills it).</summary>
        private List<string> _validateItems;
    }
}
