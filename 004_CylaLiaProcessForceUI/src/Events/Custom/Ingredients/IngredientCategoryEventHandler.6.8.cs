using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_IdgCategory"; only events raised on that form
    /// type reach these overrides.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region AfterEvents

        // On After Events
        [extreeme(SafeForInterpolation = true)]
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A new actions object is built for every event, so no state carries over between
            // events on the same form.
            ApplicationItemEventActions actionEvents = new ApplicationItemEventActions(formUID: FormUID, itemEvent: itemEvent);

            // Setup Change Set etc.
            actionEvents.BeforeAction();

            //Invoke default Actions.
            actionEvents.DefaultActionAfter();
        }

        /// <summary>
        /// Each override repeats one pattern; a change to the order should be applied to all five.
        /// </summary>
        [extreeme(SafeForInterpolation = true)]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Same sequence as key-down: BeforeAction must run first so the change set exists
            // before DefaultActionAfter uses it.
            ApplicationItemEventActions actionEvents = new ApplicationItemEventActions(formUID: FormUID, itemEvent: itemEvent);

            // Setup Change Set etc.
            actionEvents.BeforeAction();

            //Invoke default Actions.
            actionEvents.DefaultActionAfter();
        }

        [extreeme(SafeForInterpolation = true)]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reversing the two calls would run default actions without the prepared change set.
            ApplicationItemEventActions actionEvents = new ApplicationItemEventActions(formUID: FormUID, itemEvent: itemEvent);

            // Setup Change Set etc.
            actionEvents.BeforeAction();

            //Invoke default Actions.
            actionEvents.DefaultActionAfter();
        }

        /// <summary>
        /// itemEvent is passed by ref but never reassigned here, so the caller's event is left as
        /// received.
        /// </summary>
        [extreeme(SafeForInterpolation = true)]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ApplicationItemEventActions actionEvents = new ApplicationItemEventActions(formUID: FormUID, itemEvent: itemEvent);

            // Setup Change Set etc.
            actionEvents.BeforeAction();

            //Invoke default Actions.
            actionEvents.DefaultActionAfter();
        }

        [extreeme(SafeForInterpolation = true)]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ApplicationItemEventActions actionEvents = new ApplicationItemEventActions(formUID: FormUID, itemEvent: itemEvent);

            // Setup Change Set etc.
            actionEvents.BeforeAction();

            //Invoke default Actions.
            actionEvents.DefaultActionAfter();
        }
        #endregion AfterEvents
    }
}
