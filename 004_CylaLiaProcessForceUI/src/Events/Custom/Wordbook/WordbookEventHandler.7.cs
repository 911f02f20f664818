/*
 * Item-event handler for the DORBEFEN_Wordbook form; its only behaviour is to accept events from
 * that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    [EnableEvent("DORBEFEN_Wordbook")]
    internal class WordbookEventHandler : ApplicationItemEvent
    {
        public WordbookEventHandler()
        { }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
