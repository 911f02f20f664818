/*
 * Claims events only for the form type "DORBEFEN_Wordbook" and overrides no other member of the
 * base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal class WordbookEventHandler : ApplicationItemEvent
    {
        [Extreme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
