using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Objects;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Bound by the attribute to the "DORBEFEN_IdgCategory" form type; the overrides below run only
    /// for that screen, each with an empty body, so the call is only recorded by the logging
    /// aspect.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Left empty, so the before-delete event on this screen does nothing beyond the log entry.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Fires after the press, so an empty body adds only the log entry.
        /// </summary>
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
