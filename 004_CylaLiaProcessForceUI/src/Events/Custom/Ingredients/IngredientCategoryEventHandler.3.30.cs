/*
 * Handler bound through the EnableEvent attribute to the id it names. Each of its five overrides
 * only forwards its arguments to the matching ApplicationItemEvent method, so it behaves like the
 * base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so changes the base makes to it reach the caller. New
            // logic must sit before or after this call on purpose.
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDataSourceLoadBefore(FormUID, ref itemEvent);
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadBefore(FormUID, ref itemEvent);
        }
    }
}
