/*
 * Remembers the form on which either of two menu entries was clicked, then moves focus to that
 * form's "CodBox" edit text once the click has been handled. The before handler must run first,
 * because the after handler reads the form it stored in mForm.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Model.PFObjects.Extensions;
using CylaLia.ProcessForce.Model.ProgressEvents.ProductionOrders;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.RecordBuilders;
using SAPbouiCOM;
using UI = CylaLia.ProcessForce.UI;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Other menu ids leave mForm unchanged.
                mForm = menuEvent.CurrentForm;
            }
            
        }
        public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Checks the same two ids as the before handler, so mForm holds the form captured
                // there.
                FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
            }
        }
        
    }
}
