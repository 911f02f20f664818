/*
 * Refreshes an ingredient category form after one of its watched controls is validated. When a
 * changed value passes validation, a new ingredient category document is created empty, filled
 * from the form's current contents and written straight back to the form. Any error is shown on
 * the status bar and registered. The other event overrides only defer to the base handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Like the link, collapse and matrix-load overrides below, this only calls the base
        /// implementation.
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
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            // The refresh runs only for a changed value in a control listed in the inherited
            // validatingControls collection. Other validations go straight to the base handler.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IIngredientCategory category = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.idgCatUdo) as IIngredientCategory;
                try
                {
                    // Freezing suppresses redraw during the read-then-write round trip. The
                    // finally block unfreezes the form even when loading throws.
                    form.Freeze(true);
                    ((UIUDOBean)category).LoadFromForm(form);
                    ((UIUDOBean)category).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            // Runs whether or not the refresh ran or failed.
            base.OnValidateAfter(FormUID, ref itemEvent);
        }
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }
    }
}
