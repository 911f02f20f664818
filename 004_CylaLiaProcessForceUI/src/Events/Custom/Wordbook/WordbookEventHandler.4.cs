using CylaLia.Core.UI.Events;
using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    using CylaLia.Core.UI.Attributes;

    /// <summary>
    /// Claims events for forms whose type is DORBEFEN_Wordbook; HandleEvent repeats the same check, so
    /// both strings must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_Wordbook")]
    [Log(AttributeTargetMemberAttributes = MulticastAttributes.Public)]
    internal class WordbookEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
