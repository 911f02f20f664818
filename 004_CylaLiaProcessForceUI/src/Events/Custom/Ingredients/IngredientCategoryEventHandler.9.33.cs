/*
 * Handles item events for an ingredient category form. Most after-event overrides only pass
 * through to the base ApplicationItemEvent. Validation of a changed, listed control triggers a
 * round trip: the form is read into a fresh ingredient category document and written back, so the
 * form shows the document's view of the data.
 */
using CylaLia.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Interfaces;
using CylaLia.ProcessForce.UI.EventHandlers.TypeSpecific;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {        
        /// <summary>
        /// Like the other pass-through overrides here, this adds nothing beyond the base handling.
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
            base.OnValidateAfter(FormUID, ref itemEvent);

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            #region Refresh Form after some fields will be updated (defined in ValidationControls list in Form section)
            // Only a control whose value actually changed and that appears in validatingControls
            // triggers the refresh; all other validations skip it.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // A new document is built on every refresh and serves only to carry data; if it is
                // not a UIUDOBean, the casts give null and the exception lands in the catch.
                IIngredientCategory udoDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_IdgCategory) as IIngredientCategory;
                try
                {
                    // Freezing stops redraws during both loads, and the finally always unfreezes,
                    // even after an error.
                    form.Freeze(true);
                    (udoDocument as UIUDOBean).LoadFromForm(form);
                    (udoDocument as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exc)
                {
                    // An error is shown on the status bar and also registered, but the event is
                    // not cancelled.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", exc.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            #endregion
        }
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent); 
        }
    }
}
