/*
 * Handles item events for the form registered as "DORBEFEN_IdgCategory". Most overrides only pass
 * the event to the base class, and validation is the one event with its own logic. When a tracked
 * control changes, a new ingredient category object reads the form's values and writes them back,
 * refreshing the form in one frozen pass.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI;
using CylaLia.Core.UI.Attributes;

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
            try
            {
                var oForm = itemEvent.CurrentForm;

                // Only acts when the value actually changed and the item is one of the inherited
                // validatingControls. Any other validation ends after the base call.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    // A new, empty ingredient category object comes from the factory. Each
                    // qualifying validation builds its own, so no state carries over between
                    // events.
                    IIngredientCategory oCategory = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.udoIngredientCategory) as IIngredientCategory;
                    try
                    {
                        // Freezing suspends redraw so the read-then-write round trip below appears
                        // as a single update. The finally block unfreezes the form even after an
                        // error.
                        oForm.Freeze(true);
                        ((UIUDOBean)(oCategory as UIUDOBean)).LoadFromForm(oForm);
                        ((UIUDOBean)(oCategory as UIUDOBean)).LoadToForm(oForm);

                    }
                    catch (Exception e)
                    {
                        // Errors from the round trip are shown on the status bar with the
                        // exception message and also registered, so they stay inside this method.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[1] { e.Message });
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch
            {

                throw;
            }
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);

        }
    }
}
