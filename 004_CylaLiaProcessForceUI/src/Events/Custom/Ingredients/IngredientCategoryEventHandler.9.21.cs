/*
 * Handles item events for the DORBEFEN_IdgCategory form. The double-click, matrix link, collapse
 * and load handlers only pass the event on to the base class. On validate, a changed item listed
 * in validatingControls triggers a refresh: an ingredient category bean reads the form's values
 * and writes them back while the form is frozen. Any failure is shown on the status bar and
 * registered.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Core;
using System;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Custom.Document;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;

using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Exceptions;

using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Services;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Engine.Ingredients;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// Attaches this handler to the form type DORBEFEN_IdgCategory.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Adds no form-specific behaviour; the base handler's work is all that happens.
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
            var oForm = itemEvent.CurrentForm;
            // An unchanged item skips the refresh and goes straight to the base call.
            if (itemEvent.ItemChanged)
            {
                if (validatingControls.Contains(itemEvent.ItemUID))
                {
                    // The bean is created as ObjectTypes.IngredientCategory and cast to IIngredientCategory; if
                    // the cast yields null, the calls below throw and the error is reported by the
                    // catch block.
                    var docBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as API.Documents.Ingredients.IIngredientCategory;
                    try
                    {
                        // Freezing holds back redrawing while the bean loads from and writes back
                        // to the form; the finally block unfreezes even after an exception, so the
                        // form is not left frozen.
                        oForm.Freeze(true);
                        (docBean as UIUDOBean).LoadFromForm(oForm);
                        (docBean as UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        // The error is both shown to the user and passed to the exception handler.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }

            }

            // Runs after any refresh, and also for unchanged items or items not in
            // validatingControls.
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Matrix loading is left entirely to the base handler.
        /// </summary>
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

    }
}
