/*
 * Handles item events on one form. When a tracked control's value changes on validate, it reloads
 * the form through a new ingredient category document: the document reads the form's values and
 * writes them back while the form is frozen. The other overrides only defer to the base class, and
 * matrix load does nothing.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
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
            base.OnValidateAfter(FormUID, ref itemEvent);
            var form = itemEvent.CurrentForm;
            // Only changed items whose UID is in validatingControls trigger the reload; other
            // validations get just the base handling.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientCategory gup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IngredientCategory) as IIngredientCategory;
                try
                {
                    // Freezing suspends redraw during the read and rewrite, and the finally block
                    // unfreezes even after an error.
                    form.Freeze(true);
                    (gup as UIUDOBean).LoadFromForm(form);
                    (gup as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Failures are shown on the status bar and registered, and the event carries
                    // on.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Empty override, so the base matrix-load handling is not run.
        /// </summary>
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
