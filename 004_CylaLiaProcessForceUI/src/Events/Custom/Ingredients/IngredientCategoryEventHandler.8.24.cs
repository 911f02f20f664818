/*
 * Refreshes a form bound to the ingredient-category object after one of its watched controls is
 * validated; the other after-event overrides do nothing. A changed value is read from the form
 * into a new document, which is then written back to the form, with the form frozen for the round
 * trip.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Controls.ApplicationControls;
using SAPbouiCOM;
using System;

using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Overriding without calling the base method means nothing runs for this event here; the
        /// same holds for the other empty overrides.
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
            Form form = itemEvent.CurrentForm;
            // Unchanged values and controls outside validatingControls skip the reload entirely.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientCategory IdgCategory = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_IdgCategory) as IIngredientCategory;
                try
                {
                    // Freezing stops redraws during the read and write, and the finally block
                    // unfreezes the form even if either step throws.
                    form.Freeze(true);
                    (IdgCategory as UIUDOBean).LoadFromForm(form);
                    (IdgCategory as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // The user sees the error on the status bar, and the exception is also
                    // registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
