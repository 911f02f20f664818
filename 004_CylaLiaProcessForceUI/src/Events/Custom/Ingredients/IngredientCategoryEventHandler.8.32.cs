/*
 * Refreshes an ingredient-category form after one of its controls is validated. When a changed
 * control is listed in validatingControls, a new ingredient-category document reads the form's
 * values and writes them back, with the form frozen during this round trip. The other overrides
 * are empty or defer to the base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryEventHandler: ApplicationItemEvent
    {
        #region Form
        
        /// <summary>
        /// Adds nothing beyond the base handling.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickAfter(FormUID, ref itemEvent);
        }
      
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        
        }
      
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        
        #endregion
    
        #region Controls
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            // Unchanged items and items not in validatingControls skip the refresh.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // A new document with an empty key is built on every qualifying event, so its
                // state comes only from the form.
                var activeUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_IngredientCategory) as IIngredientCategory;
                try
                {
                    // The finally block unfreezes the form even when loading throws, so it cannot
                    // stay frozen.
                    form.Freeze(true);
                    (activeUdo as UIUDOBean).LoadFromForm(form);
                    (activeUdo as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // The error is reported and registered but not rethrown.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
    
                }
                finally
                {
                    form.Freeze(false);
                }
            }
    
        }

        /// <summary>
        /// Matrix loads need no handling here.
        /// </summary>
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    
        #endregion
    }
}
