using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    /// <summary>
    /// Claims only events whose form type is DORBEFEN_Wordbook; no other handlers are overridden, so
    /// claimed events get the base behaviour.
    /// </summary>
    [EnableEvent("DORBEFEN_Wordbook")]
    [ExtremeLog]
    internal class WordbookEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
