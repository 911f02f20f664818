using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Base;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds these handlers to the form type DORBEFEN_IdgCategory.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Recounts the form's controls after a record is added.
        /// </summary>
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region V10
            this.CountControls(ref FormUID);
            #endregion
        }

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region V10
            this.CountControls(ref FormUID);
            #endregion
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region V10
            this.CountControls(ref FormUID);
            #endregion
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            #region V10
            this.CountControls(ref FormUID);
            #endregion
        }

        public override void OnPickerClickedAfter(string FormUID,ref PItemEvent itemEvent)
        {
            // Returns unless this is the after-phase of a top-level event whose item value
            // changed. An event not reported as successful also returns here, so the recount below
            // runs only when ActionSuccess is true.
            if (itemEvent.BeforeAction ||
                !itemEvent.ItemChanged ||
                !itemEvent.ActionSuccess ||
                itemEvent.InnerEvent
                )
                return;
            // Runs before CountControls, so the active object for this form is fetched first.
            GetActiveObject(FormUID);
            this.CountControls(ref FormUID);
        }
    }
}
