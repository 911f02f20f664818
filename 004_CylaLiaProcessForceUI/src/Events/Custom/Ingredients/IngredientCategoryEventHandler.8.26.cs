/*
 * Handles item events for the form named in the event attribute, and only validation does any
 * work. When a watched control's value has changed, it builds an ingredient category document,
 * loads the form's values into it and writes them back, so the form shows the document's refreshed
 * state.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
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
            try
            {
                var form = itemEvent.CurrentForm;
                // Only changed values on controls listed in validatingControls start the round
                // trip. Unchanged values and other items are ignored.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IIngredientCategory ingCategory = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ikIngredientCategory) as IIngredientCategory;
                    try
                    {
                        // Freezing stops redraws during the load and write-back. The finally block
                        // unfreezes even if loading fails, so the form is never left frozen.
                        form.Freeze(true);
                        (ingCategory as UIUDOBean).LoadFromForm(form);
                        (ingCategory as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception err)
                    {
                        // Refresh errors are shown on the status bar and registered rather than
                        // rethrown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", err.Message);
                        Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception er)
            {
                throw;
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
