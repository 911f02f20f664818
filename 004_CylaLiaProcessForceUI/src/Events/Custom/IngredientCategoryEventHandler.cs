using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom
{
    namespace Ingredients
    {
        /// <summary>
        /// Binds this handler to the "DORBEFEN_IdgCategory" form type; the overrides below are empty,
        /// so each event passes through and the form keeps its standard behaviour.
        /// </summary>
        [EnableEvent("DORBEFEN_IdgCategory")]
        internal class IngredientCategoryEventHandler : ApplicationItemEvent
        {
            /// <summary>
            /// Runs after the host has processed the key press, so nothing here can cancel or alter
            /// it.
            /// </summary>
            public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }

            public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
            {
            }
        }
    }
}
