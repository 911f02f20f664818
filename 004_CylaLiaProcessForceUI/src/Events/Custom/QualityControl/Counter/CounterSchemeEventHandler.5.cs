using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.ForceCode;
using CylaLia.MasterData;
using CylaLia.MasterData.Enums;
using CylaLia.MasterData.Helper;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.EventArgs.QualityControl;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Counter
{
    // QC Counter Scheme event handler
    [EnableEvent("DORBEFEN_CtScheme")]
    class CounterSchemeEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Instantiates a Counter Schemes event handler
        /// </summary>
        public CounterSchemeEventHandler()
        {

        }


        // Handles only events of the QC Counter Scheme form
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This string has to match the EnableEvent attribute exactly, because the handler
            // claims an event only when the form type is equal. Equality is ordinal and
            // case-sensitive, and a null FormTypeEx returns false.
            return itemEvent.FormTypeEx == "DORBEFEN_CtScheme";
        }
    }
}
