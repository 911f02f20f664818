/*
 * Handles item events for the form bound by the attribute's event key. Only validation has its own
 * logic: when a listed control changes, a fresh ingredient category bean reads the form and writes
 * itself straight back, with redraw frozen. Failures go to the status bar and the error register.
 * The other overrides only forward to the base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Like the link, collapse and matrix load overrides below, this adds nothing beyond
        /// calling the base.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedAfter(FormUID, ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Unchanged items, or items not in validatingControls, skip the round trip and go
            // straight to the base call.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // A new bean is made on each qualifying validate, so nothing carries over between
                // events.
                var bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                try
                {
                    // LoadFromForm must run before LoadToForm so the bean holds the current form
                    // values before it writes them back.
                    form.Freeze(true);
                    (bean as UIUDOBean).LoadFromForm(form);
                    (bean as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // The error is shown under this message key with the exception text, then
                    // registered with the exception itself.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen after an exception.
                    form.Freeze(false);
                }
            }
            // The base handler runs whether or not the round trip ran or failed.
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }
    }
}
