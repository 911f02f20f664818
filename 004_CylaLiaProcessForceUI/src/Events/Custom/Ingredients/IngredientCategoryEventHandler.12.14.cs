using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type DORBEFEN_IdgCategory; the five After overrides are left
    /// empty, so these events run only whatever the base class and logging already do.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {         
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {       
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {             
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
