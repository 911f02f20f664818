/*
 * Handles item events on the form bound by the EnableEvent attribute, and only validation does any
 * work. When a listed control changes, a fresh ingredient category document reads the form's
 * values and writes them straight back, so the form shows them as the document holds them. Any
 * failure is reported on the status bar and recorded.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Custom;
using System;
using System.Linq;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Double-click, link, collapse and matrix-load events are overridden with empty bodies, so
        /// they have no effect here.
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
            // Unchanged items and controls absent from validatingControls skip the refresh
            // entirely.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID)){
                var dataobject = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as IIngredientCategory;
                try
                {
                    // Freezing the form covers the whole load round trip; the finally block always
                    // unfreezes it, even after an error.
                    form.Freeze(true);
                    (dataobject as UIUDOBean).LoadFromForm(form);
                    (dataobject as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {

                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message,true,ex);
                    // The return still runs the finally block, so the form never stays frozen.
                    return;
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
