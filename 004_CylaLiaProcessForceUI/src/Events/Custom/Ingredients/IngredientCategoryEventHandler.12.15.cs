/*
 * Overrides five after-event callbacks of the base item-event class for the form type named in its
 * attribute, each with an empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Searching;
using CylaLia.ProcessForce.UI.Search.DataProviders;
using CylaLia.ProcessForce.UI.Search.ItemEvents;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to events raised for the "DORBEFEN_IdgCategory" form type; changing the
    /// string detaches it from that form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls base, so any base-class handling for these events is
        /// replaced by doing nothing.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// itemEvent arrives by ref yet is left as received, here and in each sibling override.
        /// </summary>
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
