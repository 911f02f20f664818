using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Models.Logic;
using CylaLia.ProcessForce.Models.Logic;
using CylaLia.ProcessForce.StandardCostingProceduresEngine;
using CylaLia.ProcessForce.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_IdgCategory" screen only. Each override below has an
    /// empty body, so the base class's default "before" handling for that event does not run on
    /// this screen.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Matrix collapse before gets an empty override, which stops the base class's default
        /// collapse handling.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID,
                             ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
        public override void OnValidateBefore(string FormUID,
                                              ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        { }
        public override void OnMatrixLoadBefore(string FormUID,
                        ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        { }

        public override void OnDataSourceLoadBefore(string FormUID,
                        ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        { }

        /// <summary>
        /// Form load before is overridden with nothing, so the base class's default form-load
        /// handling is skipped here.
        /// </summary>
        public override void OnFormLoadBefore(string FormUID,
                        ref CylaLia.Core.UI.Events.PItemEvent itemEvent) { }
    }
}
