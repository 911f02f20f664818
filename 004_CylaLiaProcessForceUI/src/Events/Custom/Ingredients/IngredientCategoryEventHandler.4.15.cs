/*
 * Declares an event handler for one form that overrides five form-level "before" events with empty
 * bodies, so none of them calls the base class implementation.
 */
using CylaLia.Core.Resources;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients {
    /// <summary>
    /// Binds this handler to the DORBEFEN_IdgCategory screen; every override below is intentionally
    /// empty.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent {
        /// <summary>
        /// The itemEvent reference is left unchanged here, as in each override below.
        /// </summary>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent) {
        }

        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent) {
        }


        /// <summary>
        /// With no base call, whatever ApplicationItemEvent does before a close does not run here.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) {
        }


        /// <summary>
        /// No override reads FormUID.
        /// </summary>
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) {
        }

       
    }
}
