/*
 * Refreshes a form after one of its tracked fields is validated, by reading the form into an
 * ingredient category document and writing that document back onto the form. The refresh runs only
 * when the changed item is listed in validatingControls; the other event overrides do nothing.
 */
#region Using
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Config.Global;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Objects;
using CylaLia.ProcessForce.UI.Maps.Objects;
using System;
#endregion
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{   
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Left empty, so double-clicks after the event do nothing in this handler.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {            
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void  OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Unchanged items, or items not listed in validatingControls, skip the refresh.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // Created with an empty key, the document takes its data from the form on the next
                // step.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Idg) as IIngredientCategory;

                try
                {
                    // Freezing stops redraws while the form is read and rewritten, and the finally
                    // block unfreezes it even when loading throws.
                    form.Freeze(true);
                    (doc as UIUDOBean).LoadFromForm(form);
                    (doc as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // A failed refresh is both shown on the status bar and registered.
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
