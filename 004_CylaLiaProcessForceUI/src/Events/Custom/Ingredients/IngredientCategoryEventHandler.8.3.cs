/*
 * Handles item events for the form this handler is enabled for, and only validation does work.
 * When a changed item listed in validatingControls is validated, it creates an ingredient category
 * document, reads the form into it and writes it back, which refreshes the form. Failures are
 * reported, not rethrown.
 */
using CylaLia.Core.ApplicationCommands;
using CylaLia.Core.Messaging;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Settings.Primary;
using CylaLia.ProcessForce.Application.Documents.Ingredients;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Empty override, so double-clicks trigger nothing here.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Unchanged items and controls outside validatingControls skip the refresh.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                var o = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ioIngredientCategory) as IIngredientCategory;
                try
                {
                    // Freezing stops the form redrawing during the load-and-write round trip.
                    form.Freeze(true);
                    (o as API.Core.UIUDOBean).LoadFromForm(form);
                    (o as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // The error is shown and registered, and the event then ends normally.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs even after an exception, so the form never stays frozen.
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
