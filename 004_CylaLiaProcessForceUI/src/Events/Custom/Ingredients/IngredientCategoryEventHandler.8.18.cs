/*
 * Refreshes an ingredient-category form after a watched control is validated, by loading the
 * form's values into a new category document and writing them back. The other overrides only pass
 * the event on to the base class.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Grids.Bubbles;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System.Linq;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Pass-through overrides that keep the base behaviour unchanged.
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
            // The refresh runs only when the value actually changed and the control's UID is
            // listed in validatingControls.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var obj = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.idgCategory) as API.Documents.Ingredients.IIngredientCategory;
                try
                {
                    // Freezing stops the form from redrawing while it is read and rewritten; the
                    // finally block unfreezes it even if loading fails.
                    form.Freeze(true);
                    (obj as UIUDOBean).LoadFromForm(form);
                    (obj as UIUDOBean).LoadToForm(form);

                }
                catch (Exception ex)
                {
                    // Failures are reported and registered but not rethrown, so the base handler
                    // below still runs.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }
    }
}
