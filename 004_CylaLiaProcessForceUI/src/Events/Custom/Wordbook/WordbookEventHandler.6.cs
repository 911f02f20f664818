namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Handles only the form whose type is DORBEFEN_Wordbook; the attribute and HandleEvent name the
    /// same form type and must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_Wordbook")]
    internal class WordbookEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
