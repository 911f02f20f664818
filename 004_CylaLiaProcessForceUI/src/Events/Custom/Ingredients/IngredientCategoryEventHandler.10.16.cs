/*
 * Registers an event handler for the form named in the EnableEvent attribute. Every override has
 * an empty body, so close, resize, key-down, menu-highlight and print events reaching it run no
 * logic of their own.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The Log aspect from PostSharp diagnostics wraps these methods in logging, even though their
    /// bodies are empty.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    [Log]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        #region

        /// <summary>
        /// Each override replaces the base implementation without calling it, so base-class
        /// behaviour for that event does not run for this form.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        #endregion

        #region Keyboard

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion

        #region Menu , Print

        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
