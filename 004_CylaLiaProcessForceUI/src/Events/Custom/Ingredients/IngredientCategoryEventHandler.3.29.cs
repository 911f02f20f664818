using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Items.BaseClasses;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrders;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Functions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the screen whose type is "DORBEFEN_IdgCategory"; every override below
    /// applies only to events raised by that screen.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The Before hooks of unload, activate, deactivate, close and resize all have empty
        /// bodies, so the event runs unchanged.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
