/*
 * Refreshes the ingredient category form after one of its tracked controls is validated with a
 * changed value. The refresh creates an ingredient category document, reads the form's current
 * data into it, then writes it back to the form while the form is frozen. Any failure is shown in
 * the status bar and registered with the exception handler. The other event handlers are empty.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System.Linq;
using System;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// These after-event overrides are empty, so the events they handle cause no extra work
        /// here.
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
            Form thisForm = itemEvent.CurrentForm;
            // Only changed items whose UID is listed in validatingControls cause the reload.
            // Unchanged values skip it.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID)) {
                // The as casts give null if the factory returns another type, and the calls below
                // would then throw into the catch block.
                IIngredientCategory instance = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                try {
                    // Freezing stops the form from redrawing between the read and the write. The
                    // finally block unfreezes it even when loading fails.
                    thisForm.Freeze(true);
                    (instance as UIUDOBean).LoadFromForm(thisForm);
                    (instance as UIUDOBean).LoadToForm(thisForm);

                } catch (Exception ex) {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[]{ex.Message});
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                } finally {
                    thisForm.Freeze(false);
                }

            }
        }
        /// <summary>
        /// Matrix loads need no handling here.
        /// </summary>
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
