/*
 * Handles item events for forms of type "DORBEFEN_IdgCategory". HandleEvent accepts an event only
 * when its FormTypeEx matches that string exactly. The grid-sort and every-event overrides pass
 * straight to the base class and add nothing of their own.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Events.Event;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Model;
using CylaLia.ProcessForce.UI.Actions.Events.Custom;
using CylaLia.Core.UI.Attributes;
using System;
using SAPbouiCOM;
using ItemEvent = CylaLia.Core.UI.Events.Event;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEveryEvent(FormUID, ref itemEvent);
        }
        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is ordinal and case-sensitive, so a form type that differs only in
            // letter case is rejected.
            return itemEvent.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
