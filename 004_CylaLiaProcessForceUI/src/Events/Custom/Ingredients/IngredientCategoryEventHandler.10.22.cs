/*
 * Handles after-events for the form type named in the EnableEvent key by overriding five hooks of
 * ApplicationItemEvent: form close, resize, key down, menu highlight and print. Each override
 * wraps its body in a try block whose catch rethrows, so any exception goes back to whoever raised
 * the event. None of them calls the base implementation.
 */
using CylaLia.ProcessForce.UI.Events.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.Menu;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Generic.Window;
using CylaLia.ProcessForce.UI.Events.Generic.Grid.Menu;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.UI.Events.Grid;
using CylaLia.ProcessForce.UI.Actions.Custom.ProductionOrders;
using CylaLia.Core.UI.Events.Grid.Menu;
using static CylaLia.ProcessForce.UI.Events.Generic.Window.ItemPressed;
using CylaLia.Core.UI.Actions;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        [SafeLogCallContext]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                // A bare throw rethrows the caught exception and keeps its original stack trace,
                // which throw e would reset.
                throw;
            }
            finally
            {
            }

        }

        [SafeLogCallContext]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

            }
            catch (Exception e)
            {
                // The resize hook uses the same rethrow, so a failure here goes back to the
                // event's caller.
                throw;
            }
            finally
            {

            }
        }
        [SafeLogCallContext]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {

            }
        }

        [SafeLogCallContext]
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {


            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {

            }
        }

        [SafeLogCallContext]
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                // The print hook follows the same pattern: an exception is rethrown after the
                // finally block runs.
                throw;
            }
            finally
            {

            }
        }

    }
}
