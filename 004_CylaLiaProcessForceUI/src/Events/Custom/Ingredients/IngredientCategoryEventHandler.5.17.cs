using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the DORBEFEN_IdgCategory form only. Every override is empty, so each
    /// event proceeds unchanged.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [ExtremelyImportant]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// An empty body leaves itemEvent untouched, so the base event flow continues as if the
        /// method were absent.
        /// </summary>
        public override void  OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void  OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void  OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void  OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
