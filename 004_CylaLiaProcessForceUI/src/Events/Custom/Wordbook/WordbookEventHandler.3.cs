/*
 * Claims item events only for forms whose extended type is "DORBEFEN_Wordbook". It overrides no
 * event callbacks, so the base class handles everything for those forms.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Events.Core;
using CylaLia.ProcessForce.UI.Events;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;


namespace  CylaLia.ProcessForce.UI.Events.Custom.Wordbook
{
    
    [EnableEvent("DORBEFEN_Wordbook")]
    class WordbookEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Wordbook";
        }
    }
}
