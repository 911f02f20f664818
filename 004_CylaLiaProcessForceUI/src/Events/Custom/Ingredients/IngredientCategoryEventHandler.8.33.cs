/*
 * Overrides five after-event callbacks of the base item event class for the event key given in the
 * attribute. Each callback has an empty try block, so none of them does any work.
 */
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region OnAfterEvents

        /// <summary>
        /// itemEvent is passed by ref, so a handler could swap the event object its caller sees.
        /// This one leaves it untouched.
        /// </summary>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try { }
            catch (Exception e)
            {
                // A bare throw rethrows the caught exception with its original stack trace.
                throw;
            }
        }

        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try { }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try { }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try { }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try { }
            catch (Exception e)
            {
                // As in the other handlers, any exception reaches the caller unchanged.
                throw;
            }
        }
        #endregion
    }
}
