/*
 * Adds debug-level logging to five "before" item-event hooks on one form type. Each override wraps
 * an empty try block in a catch that rethrows, and none of them call the base method or change
 * itemEvent.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Binds this handler to the form type "DORBEFEN_IdgCategory"; the attribute value must match that
    /// form type or none of these hooks run.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// PostSharp's Log attribute records this hook at debug level, and every override here
        /// carries the same attribute.
        /// </summary>
        [Log(LogLevel.Debug)]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Because base is never called, these overrides replace any base-class handling of
            // this event.
            try
            {
            }
            catch (Exception e)
            {
                // A bare throw rethrows the caught exception with its original stack trace, unlike
                // throw e.
                throw;
            }
        }

        [Log(LogLevel.Debug)]
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log(LogLevel.Debug)]
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The hook runs before form data is added, and the ref itemEvent is left unchanged here.
        /// </summary>
        [Log(LogLevel.Debug)]
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        [Log(LogLevel.Debug)]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
