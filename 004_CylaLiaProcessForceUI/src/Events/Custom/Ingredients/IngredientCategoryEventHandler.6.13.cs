/*
 * Passes item events from ingredient category forms on to a per-form filter definition, keyed by
 * form UID; this class keeps no state and only decides which event types are routed.
 */
using CylaLia.Core.DI;

using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Only events from forms of type "DORBEFEN_IdgCategory" reach this handler. Every override
    /// forwards the event to the filter definition looked up by that form's UID.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The definition is looked up afresh on each event, so the one used is whatever is
            // registered for this form UID when the event fires.
            ICatFilterDefs.GetICatFilterDefForUID(FormUID).OnFormDataDeleteBefore(itemEvent);
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ICatFilterDefs.GetICatFilterDefForUID(FormUID).OnFormDataLoadBefore(itemEvent);
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
           // itemEvent is passed on without ref, so the definition cannot replace what the
           // caller's variable holds.
           ICatFilterDefs.GetICatFilterDefForUID(FormUID).OnPickerClickedBefore(itemEvent);
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {          
                ICatFilterDefs.GetICatFilterDefForUID(FormUID).OnGridSortBefore(itemEvent);            
        }

        /// <summary>
        /// This is the only override that forwards an After event.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ICatFilterDefs.GetICatFilterDefForUID(FormUID).OnItemPressedAfter(itemEvent);
        }
    }
}
